namespace EvlaVan
{
    /// <summary>
    /// The cellular (WWAN) band groups of the shared WWAN code. Nothing in this library reads a
    /// group, so there is nothing to build.
    /// </summary>
    internal static class WWAN_Channel_Group
    {
        internal static void CreateWWANChannelGroups()
        {
            DEBUG.DEBUG_OUT(200, "CreateWWANChannelGroups\n");
        }
    }
}
