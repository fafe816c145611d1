namespace EvlaVan
{
    /// <summary>
    /// A denied access point; its JSON form is the pair [ssid, bssid].
    /// </summary>
    public class DenylistEntry
    {
        public string ssid;
        public string bssid;
    }

    /// <summary>
    /// An allowed access point; its JSON form is the pair [ssid, bssid].
    /// </summary>
    public class AllowlistEntry
    {
        public string ssid;
        public string bssid;
    }
}
