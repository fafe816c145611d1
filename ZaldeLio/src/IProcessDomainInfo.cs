/*
 * Declares the view of one process or domain entry: its name and description, its rule flags and
 * limits, and its two traffic snapshots. Only Priority and the two bandwidth limits can be changed
 * after the entry is built, so those are what a caller edits.
 */
using System;

namespace ZaldeLio
{
    public enum ProcessDomainType
    {
        eProcess,
        eDomain,
    }

    /// <summary>
    /// One application (process) or domain, with its rule and its traffic.
    /// </summary>
    public interface IProcessDomainInfo
    {
        string Name { get; }
        string Category { get; }
        string Description { get; }
        ProcessDomainType Type { get; }
        bool Active { get; }
        int NetworkInterfaceInfoID { get; }

        bool Hidden { get; }
        bool Pinned { get; }
        int Priority { get; set; }
        int BandwidthLimitUp { get; set; }
        int BandwidthLimitDown { get; set; }

        IBandwidthSnapshot BandwidthUp { get; }
        IBandwidthSnapshot BandwidthDown { get; }
        DateTime TimeFirstConnected { get; }
    }
}
