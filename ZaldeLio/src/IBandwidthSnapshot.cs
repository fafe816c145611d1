/*
 * Mutable bandwidth and rate figures, with the time of the last snapshot.
 */
using System;

namespace ZaldeLio
{
    public interface IBandwidthSnapshot
    {
        long Bandwidth { get; set; }
        long Rate { get; set; }
        DateTime LastSnapshot { get; }

        string ToString();
    }
}
