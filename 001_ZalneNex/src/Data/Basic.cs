/*
 * Declares an empty internal class Basic with no members.
 */
namespace ZalneNex.Data
{
    class Basic 
    {
    }
}
