using System;
using System.Collections.Generic;

namespace EvlaVan
{
    /// <summary>
    /// A group of cellular (WWAN) bands whose frequencies sit next to a Wi-Fi band, so the two
    /// radios can disturb each other.
    /// </summary>
    internal class WWAN_Channel_Group
    {
        internal String Name;
        internal UInt32 LowMhz;
        internal UInt32 HighMhz;
        internal String WifiBand;

        internal static List<WWAN_Channel_Group> Groups = null;

        /// <summary>
        /// Builds the groups once; Initialize calls this on every creation.
        /// </summary>
        internal static void CreateWWANChannelGroups()
        {
            if (Groups != null)
            {
                return;
            }
            Groups = new List<WWAN_Channel_Group>
            {
                new WWAN_Channel_Group { Name = "LTE B40", LowMhz = 2300, HighMhz = 2400, WifiBand = "2.4Ghz" },
                new WWAN_Channel_Group { Name = "LTE B7 UL", LowMhz = 2500, HighMhz = 2570, WifiBand = "2.4Ghz" },
                new WWAN_Channel_Group { Name = "LTE B41", LowMhz = 2496, HighMhz = 2690, WifiBand = "2.4Ghz" },
                new WWAN_Channel_Group { Name = "NR n79", LowMhz = 4400, HighMhz = 5000, WifiBand = "5Ghz" },
            };
            DEBUG.DEBUG_OUT(200, String.Format("CreateWWANChannelGroups - {0} groups\n", Groups.Count));
        }
    }
}
