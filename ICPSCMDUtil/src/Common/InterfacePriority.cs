namespace ICPSCMDUtil.Common
{
    /// <summary>
    /// One manual ACM entry: the priority (1 is highest) given to the interface with this MAC
    /// address.
    /// </summary>
    public class InterfacePriority
    {
        public int priority;
        public string MacAddress;
    }
}
