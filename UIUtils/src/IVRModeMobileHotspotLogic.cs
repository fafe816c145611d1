/*
 * Contract for VR mode hotspot logic: it gets an IKillerNetworkService at Initialize, holds SSID,
 * password and active state that Load and Save carry, and can poll status while raising
 * ActiveStateChanged.
 */
using ZaldeLio;
using System;


namespace UIUtils
{
    public interface IVRModeMobileHotspotLogic
    {
        void Initialize(IKillerNetworkService IkillerNetworkService);
        bool Active { get; set; }
        string Password { get; set; }
        string SSID { get; set; }
        string AdapterID { get; }
        void Load();
        bool Save();
        event EventHandler ActiveStateChanged;
        void MonitorStatus(bool bStart);
        /// <summary>
        /// Write-only, so callers cannot read the interval back.
        /// </summary>
        int PollInterval { set; }
        void Refresh();
        bool Ready { get; }
        eVRMode_Status Status { get; }
        bool isVrModeOn { get; set; }

        bool change_VR_State(bool state);
        bool IsNetworkOn();
        bool SetVR();
        bool isOsVersionMSFT_API();
        void ValidateNetworkStatus();

    }
}
