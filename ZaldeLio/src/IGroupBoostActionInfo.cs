/*
 * One group boost action, keyed by priority or by category according to Type. It carries a service
 * name, a start type, a service state and a wait flag.
 */
namespace ZaldeLio
{
    public interface IGroupBoostActionInfo
    {
        GroupBoostActionInfoType Type { get; }

        int Priority { get; set; }
        string Category { get; set; }

        string ServiceName { get; }
        MibeNo.ServiceStart ServiceStartType { get; set; }
        MibeNo.ServiceState ServiceState { get; set; }

        bool Wait { get; set; }
    }
}
