/* Stand-in for mpr.dll (WNetGetConnection) on Linux. */
#define ERROR_NOT_CONNECTED 2250

/* Linux maps no drive letters to network shares, so every local name is not connected. */
int WNetGetConnection(const void *localName, void *remoteName, int *length)
{
    (void)localName; (void)remoteName; (void)length;
    return ERROR_NOT_CONNECTED;
}
