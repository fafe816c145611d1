/*
 * Holds one shared ETWLogger that other classes log through.
 */
namespace MibeDor
{
    public static class StaticLogger
    {
        public static ETWLogger logger = new ETWLogger();
    }
}
