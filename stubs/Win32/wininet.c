/* Stand-in for wininet.dll (InternetGetConnectedState) on Linux. */
#include <stdio.h>
#include <string.h>

#define INTERNET_CONNECTION_LAN 2
#define RTF_UP 1

/* Connected when /proc/net/route holds a route that is up on an interface other than loopback. */
int InternetGetConnectedState(int *flags, int reserved)
{
    char iface[64];
    unsigned dest, gw, fl;
    int up = 0;
    FILE *f = fopen("/proc/net/route", "r");
    (void)reserved;
    if (f) {
        fscanf(f, "%*[^\n]\n");
        while (fscanf(f, "%63s %x %x %x%*[^\n]\n", iface, &dest, &gw, &fl) == 4)
            if ((fl & RTF_UP) && strcmp(iface, "lo") != 0)
                up = 1;
        fclose(f);
    }
    if (flags)
        *flags = up ? INTERNET_CONNECTION_LAN : 0;
    return up;
}
