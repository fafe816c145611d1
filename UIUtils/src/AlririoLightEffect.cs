/*
 * Drives a light effect from the prioritization state, but only on machines whose manufacturer
 * matches and where the registry does not switch the feature off. Initialize stores the instance
 * in the static _this, and the static entry points PrioritizationEnabled, UpdateBootState and
 * GetBootState route through it; Close clears it, after which they do nothing. When enabled,
 * Initialize starts a background thread that reads the service state and sends an initial ON or
 * OFF through the websocket helper. Each later prioritization change runs on its own thread. The
 * instance lock serializes these threads with the startup thread, so light commands go out one at
 * a time.
 */
using System;
using System.Management;
using System.Reflection.Emit;
using System.Threading;
using System.Windows;

namespace UIUtils
{
    public class AlririoLightEffect : IAlririoLightEffect
    {
        private enum LIGHT_NOTIFICATION
        {
            LIGHT_ON = 1,
            LIGHT_OFF,
        }

        public static readonly string SYSTEM_MANUFACTURER_ALRIRIO = "Alririo";

        private ServiceHelper _serviceHelper = null;

        /// <summary>
        /// Written from the UI thread and from worker threads; volatile so readers outside
        /// _lockBootState see the latest value.
        /// </summary>
        private volatile UI_BOOT_STATE _uiBootState = UI_BOOT_STATE.NOT_SET;

        private bool _bFeatureEnabled = true;
        private bool _bValidManufacturer = false;
        private bool _bValidateManufacturerEnabled = true;
        private string _strManufacturer = "";

        /// <summary>
        /// Last prioritization state acted on; an update that matches it sends nothing.
        /// </summary>
        private volatile bool _bPrioritizationON = false;

        private volatile bool _bAppClosing = false;

        private object _lockProcessPrioritizationUpdate = new();
        private object _lockBootState = new();

        private AlririoLightEffectWebsocket _websocket = new AlririoLightEffectWebsocket();

        private static AlririoLightEffect _this = null;

        /// <summary>
        /// Set the first time the service is seen connected, by startup or by an update. The first
        /// such sighting with prioritization off can move the boot state to AUTO_MANUAL.
        /// </summary>
        private volatile bool _connectedToServiceOnce = false;

        public void Initialize(ServiceHelper SH, UI_BOOT_STATE UIBootState)
        {
            // initialize once
            if (_this != null)
                return;

            // A rejected call leaves _this null, so a later call with a valid helper and boot
            // state can still initialize.
            if (UIBootState == UI_BOOT_STATE.NOT_SET || SH == null)
            {
                StaticLogger.logger.SendError("ERROR: AlririoLightEffect init with invalid params");

                return;
            }

            _this = this;
            _serviceHelper = SH;

            SetBootState(UIBootState);

            // A DWORD of 0 under the service's Parameters key turns the feature off. A missing
            // value reads as the default 1, so the feature stays on.
            if (RegistryHelper.GetRegKeyValue<Int32>("SYSTEM\\CurrentControlSet\\Services\\Intel Connectivity Network Service\\Parameters", "AlririoLightEffect_FeatureEnabled", (Int32)1) == 0)
            {
                _bFeatureEnabled = false;
            }

            if (RegistryHelper.GetRegKeyValue<Int32>("SYSTEM\\CurrentControlSet\\Services\\Intel Connectivity Network Service\\Parameters", "AlririoLightEffect_ValidateManufacturerEnabled", (Int32)1) == 0)
            {
                _bValidateManufacturerEnabled = false;
            }

            // Needs _bValidateManufacturerEnabled already read from the registry, which is why it
            // comes after the second lookup.
            ValidateManufacturer();

            StaticLogger.logger.SendInfo(string.Format("AlririoLightEffect FeatureEnabled {0}, ValidateManufacturerEnabled {1}, ValidManufacturer {2}, BootState {3}", _bFeatureEnabled ? "TRUE" : "FALSE", _bValidateManufacturerEnabled ? "TRUE" : "FALSE", _bValidManufacturer ? "TRUE" : "FALSE", _uiBootState));

            // With the feature off or a different manufacturer, no thread starts, and
            // PrioritizationEnabled ignores every call because it checks the same two flags.
            if (_bFeatureEnabled && _bValidManufacturer)
            {
                StartThread_RunUIStart();
            }
        }

        public void Close()
        {
            // Raised first so that an update thread checking it afterwards sends nothing after the
            // final OFF.
            _bAppClosing = true;

            if (_this != null)
            {
                if (_bFeatureEnabled && _bValidManufacturer && _this._websocket != null)
                {
                    _this._websocket.Close();
                }

                // Once this is cleared, the static entry points become no-ops and Initialize can
                // run again.
                _this = null;
            }
        }

        /// <summary>
        /// Stores a boot state under _lockBootState and logs only real changes. A MANUAL arriving
        /// while nothing is set yet is recorded as AUTO_MANUAL: a first call with MANUAL gives
        /// AUTO_MANUAL, and a later MANUAL then gives MANUAL.
        /// </summary>
        private void SetBootState(UI_BOOT_STATE BootState)
        {
            lock (_lockBootState)
            {
                /*
                    BootState = NOT_SET && LibBootState = MANUAL     =>   BootState = AUTO_MANUAL
                 */
                if (_uiBootState == UI_BOOT_STATE.NOT_SET && BootState == UI_BOOT_STATE.MANUAL)
                {
                    BootState = UI_BOOT_STATE.AUTO_MANUAL;
                }

                if (_uiBootState != BootState)
                {
                    StaticLogger.logger.SendVerbose(string.Format("AlririoLightEffect SetBootState Old == {0}, New == {1}", _uiBootState, BootState));

                    _uiBootState = BootState;
                }
            }
        }

        private void StartThread_RunUIStart()
        {
            try
            {
                // The thread keeps the service queries and the socket round trip off the thread
                // that called Initialize.
                Thread t = new Thread(RunUIStart);
                t.Start();
            }catch
            {
                // If the thread can't be created, clearing _this turns the static entry points off
                // and lets Initialize be retried.
                _this = null;
                StaticLogger.logger.SendError("AlririoLightEffect StartThread_RunUIStart FAILED");
            }
        }

        private void RunUIStart()
        {
            // Shares this lock with ProcessPrioritizationUpdate, so an update arriving during
            // startup waits, then compares against the state read here.
            lock (_lockProcessPrioritizationUpdate)
            {
                if (_this != null && _serviceHelper != null)
                {
                    // validate if _SHService is connected
                    bool bConnected = _serviceHelper.isServiceConnected();

                    if (bConnected)
                    {
                        _connectedToServiceOnce = true;
                    }

                    // isBWCEnabled is taken as the current prioritization state and becomes the
                    // baseline that later updates are compared with.
                    _bPrioritizationON = _serviceHelper.isBWCEnabled();

                    // Initial startup
                    if (_uiBootState == UI_BOOT_STATE.NOT_SET)
                    {
                        _websocket.SendLightOFF();
                    }
                    else if (_bPrioritizationON)
                    {
                        _websocket.SendLightON();
                    }
                    else
                    {
                        _websocket.SendLightOFF();
                    }

                    /* 
                        private.0009620342 - AlririoLightEffect ; Connected == TRUE, Priorititzation == FALSE ; BootState AUTO_MANUAL

                        auto boot with ICM == ON (since ICM == ON is required for PRIORITIZATION == ON)
                     */
                    if (bConnected && !_bPrioritizationON)
                    {
                        SetBootState(UI_BOOT_STATE.AUTO_MANUAL);
                    }
                }
            }
        }

        private void ValidateManufacturer()
        {
            if (_bValidateManufacturerEnabled)
            {
                // Takes the first non-empty Manufacturer among the Win32_ComputerSystem results.
                using (var mbs = new ManagementObjectSearcher("select * from Win32_ComputerSystem"))
                {
                    foreach (var p in mbs.Get())
                    {
                        string strManufacturer = p["Manufacturer"].ToString();

                        if (!string.IsNullOrEmpty(strManufacturer))
                        {
                            _strManufacturer = strManufacturer;

                            break;
                        }
                    }
                }

                // An ordinal, case-sensitive match: "alririo" or "Alririo Inc." would not pass.
                if (_strManufacturer == SYSTEM_MANUFACTURER_ALRIRIO)
                {
                    _bValidManufacturer = true;
                }
            }
            else
            {
                // With validation switched off in the registry, any manufacturer is accepted and
                // WMI is not queried.
                _bValidManufacturer = true;
            }
        }

        public static void UpdateBootState(UI_BOOT_STATE BootState)
        {
            if (_this != null)
            {
                _this.SetBootState(BootState);
            }
        }

        /// <summary>
        /// Returns NOT_SET before Initialize succeeds and after Close.
        /// </summary>
        public static UI_BOOT_STATE GetBootState()
        {
            if (_this != null)
                return _this._uiBootState;

            return UI_BOOT_STATE.NOT_SET;
        }

        /// <summary>
        /// Thread body for PrioritizationEnabled, so the argument arrives boxed as object. A failed
        /// cast keeps the current state, which then matches and sends nothing. Commands go out only
        /// for a real change while the app is not closing. ON with boot state MANUAL or AUTO_MANUAL
        /// sends ON, ON with any other boot state sends OFF, and OFF always sends OFF.
        /// </summary>
        private static void ProcessPrioritizationUpdate(object PrioEnabled)
        {
            if (_this != null)
            {
                lock (_this._lockProcessPrioritizationUpdate)
                {
                    bool bPrioEnabled = _this._bPrioritizationON;

                    try
                    {
                        bPrioEnabled = ((bool)PrioEnabled);
                    }
                    catch
                    {
                        StaticLogger.logger.SendError("AlririoLightEffect bool cast FAILED");
                    }

                    if (_this._bAppClosing == false && _this._bPrioritizationON != bPrioEnabled && _this._websocket != null)
                    {
                        _this._bPrioritizationON = bPrioEnabled;

                        if (_this._bPrioritizationON)
                        {
                            // only turn ON light effect if MANUAL or (bootAUTO && AUTOMANUAL)
                            if (_this._uiBootState == UI_BOOT_STATE.MANUAL || _this._uiBootState == UI_BOOT_STATE.AUTO_MANUAL)
                            {
                                _this._websocket.SendLightON();
                            }
                            else
                            {
                                _this._websocket.SendLightOFF();
                            }
                        } 
                        else
                        {
                            _this._websocket.SendLightOFF();
                        }

                        // first connect -OR- SH restart to prioritizationON
                        if (_this._connectedToServiceOnce == false && _this._serviceHelper.isServiceConnected())
                        {
                            // The first update that finds the service connected, when startup did
                            // not, records that. If prioritization is off and no boot state is set
                            // yet, AUTO_MANUAL is chosen.
                            _this._connectedToServiceOnce = true;

                            // Prioritization == OFF && BootUpdate == NOT_SET
                            if (!(_this._bPrioritizationON) && _this._uiBootState == UI_BOOT_STATE.NOT_SET)
                            {
                                _this.SetBootState(UI_BOOT_STATE.AUTO_MANUAL);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once and runs the work on a new thread for each call. Calls are ignored until
        /// Initialize succeeds, and also when the feature is off or the manufacturer doesn't match.
        /// Threads queue on the instance lock, and lock acquisition order is not guaranteed to
        /// follow call order.
        /// </summary>
        public static void PrioritizationEnabled(bool PrioEnabled)
        {
            if (_this != null && _this._bFeatureEnabled && _this._bValidManufacturer)
            {
                try
                {
                    Thread t = new Thread(AlririoLightEffect.ProcessPrioritizationUpdate);
                    t.Start(PrioEnabled);
                }catch
                {
                    StaticLogger.logger.SendError("AlririoLightEffect PrioritizationEnabled FAILED");
                }
            }
        }
    }
}
