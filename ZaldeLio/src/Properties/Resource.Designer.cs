using System.Globalization;
using System.Resources;

namespace ZaldeLio.Properties
{
    /// <summary>
    /// Strongly typed access to the strings in Resource.resx.
    /// </summary>
    internal static class Resource
    {
        static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("ZaldeLio.Properties.Resource", typeof(Resource).Assembly);
                }
                return _resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string strUnknownNetwork
        {
            get { return ResourceManager.GetString("strUnknownNetwork", Culture); }
        }

        internal static string strKillerNetworkTypeWired
        {
            get { return ResourceManager.GetString("strKillerNetworkTypeWired", Culture); }
        }

        internal static string strKillerNetworkTypeWireless
        {
            get { return ResourceManager.GetString("strKillerNetworkTypeWireless", Culture); }
        }

        internal static string strKillerNetworkTypeMultiGig
        {
            get { return ResourceManager.GetString("strKillerNetworkTypeMultiGig", Culture); }
        }

        internal static string strKillerNetworkType11AC
        {
            get { return ResourceManager.GetString("strKillerNetworkType11AC", Culture); }
        }

        internal static string strKillerNetworkType11AD
        {
            get { return ResourceManager.GetString("strKillerNetworkType11AD", Culture); }
        }

        internal static string strKillerNetworkTypeLTE
        {
            get { return ResourceManager.GetString("strKillerNetworkTypeLTE", Culture); }
        }
    }
}
