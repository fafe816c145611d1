using System;
using System.Collections.Generic;
using System.Threading;
using ZaldeLio;

namespace UIUtils
{
    /// <summary>
    /// VR mode over the mobile hotspot that the network service runs. The constructor does
    /// nothing, so creating one never reaches the service; Initialize hands the service over.
    /// Settings are kept as configuration attributes of the service.
    /// </summary>
    public class VRModeMobileHotspotLogic : IVRModeMobileHotspotLogic
    {
        private const int VRHOTSPOT = 3;

        private IKillerNetworkService _service = null;
        private Timer _monitor = null;
        private int _pollInterval = 5000;
        private bool _active = false;

        public event EventHandler ActiveStateChanged;

        public void Initialize(IKillerNetworkService IkillerNetworkService)
        {
            _service = IkillerNetworkService;
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                if (_active != value)
                {
                    _active = value;
                    ActiveStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string Password { get; set; } = "";
        public string SSID { get; set; } = "";
        public string AdapterID { get; private set; } = "";
        public int PollInterval { set { _pollInterval = value; } }
        public eVRMode_Status Status { get; private set; } = eVRMode_Status.eVRMODE_STATUS_NOSTATUS;
        public bool Ready { get { return Status == eVRMode_Status.eVRMODE_STATUS_READY; } }
        public bool isVrModeOn { get; set; }

        public void Load()
        {
            SSID = ServiceHelper.GetConfigAttributeString("VRHotspotSSID", SSID);
            Password = ServiceHelper.GetConfigAttributeString("VRHotspotPassword", Password);
            Active = ServiceHelper.GetConfigAttributeBool("VRModeEnabled", Active);
        }

        public bool Save()
        {
            return ServiceHelper.SetConfigAttribute("VRHotspotSSID", SSID)
                && ServiceHelper.SetConfigAttribute("VRHotspotPassword", Password)
                && ServiceHelper.SetConfigAttribute("VRModeEnabled", Active);
        }

        public void MonitorStatus(bool bStart)
        {
            _monitor?.Dispose();
            _monitor = bStart ? new Timer(_ => Refresh(), null, 0, _pollInterval) : null;
        }

        /// <summary>
        /// Status from the service link and the connected networks; the adapter is the first
        /// connected interface.
        /// </summary>
        public void Refresh()
        {
            bool serviceUp = _service != null && _service.ServiceConnected();
            bool networkOn = serviceUp && IsNetworkOn();
            if (networkOn)
            {
                List<INetworkInterfaceInfo> interfaces = _service.NetworkManager.GetNetworkInterfaceInfoList();
                INetworkInterfaceInfo connected = interfaces?.Find(x => x.Connected);
                AdapterID = connected != null ? connected.MACAddress : "";
            }
            Status = !serviceUp ? eVRMode_Status.eVRMODE_STATUS_NOSERVICE
                : networkOn ? eVRMode_Status.eVRMODE_STATUS_READY
                : eVRMode_Status.eVRMODE_STATUS_NETWORK_ISSUES;
        }

        /// <summary>
        /// Starts or stops the hotspot through the service's external state.
        /// </summary>
        public bool change_VR_State(bool state)
        {
            bool bSuccess = _service != null && _service.ServiceConnected()
                && _service.ExternalStateManager.SetState(VRHOTSPOT, 0, (state ? 1 : 0), 0, "", "");
            StaticLogger.logger.SendInfo(String.Format("VRModeMobileHotspotLogic change_VR_State {0} {1}", state, bSuccess ? "SUCCESS" : "FAILED"));
            return bSuccess;
        }

        public bool IsNetworkOn()
        {
            List<INetworkInfo> networks = _service?.NetworkManager.GetCurrentlyConnectedNetworkInfoList();
            return networks != null && networks.Count > 0;
        }

        /// <summary>
        /// The hotspot runs while VR mode is on and the hotspot is active.
        /// </summary>
        public bool SetVR()
        {
            return change_VR_State(isVrModeOn && Active);
        }

        /// <summary>
        /// The mobile hotspot API exists from Windows 10 1607 (build 14393) on.
        /// </summary>
        public bool isOsVersionMSFT_API()
        {
            return OperatingSystem.IsWindowsVersionAtLeast(10, 0, 14393);
        }

        public void ValidateNetworkStatus()
        {
            Refresh();
            if (Active && Status == eVRMode_Status.eVRMODE_STATUS_NETWORK_ISSUES)
            {
                StaticLogger.logger.SendWarn("VRModeMobileHotspotLogic - hotspot active without a connected network");
            }
        }
    }
}
