/*
 * Exposes command-style get and set operations over two back ends, a KAPSHelper and a
 * UIUtils.ServiceHelper. It turns their booleans and error codes into a NoServiceException when
 * the needed service is unreachable and a CommandFailureException when a read or write fails. Most
 * public methods check the connection or readiness first, then call one helper, log, and wrap any
 * exception in a fixed message. The multi-step setters for ACM, prioritization and manual ACM
 * first record the initial state; on failure they try to restore it through private setters whose
 * revert mode returns false instead of throwing. Private getters turn an error code of 1 into a
 * plain exception, which the calling public method's catch block logs and wraps. A static VR-mode
 * hotspot logic object is shared by all instances and handed to UIUtils.ServiceHelper when that
 * helper holds none.
 */
using CustomException;
using ICPSCMDUtil.Common;
using ICPSCMDUtil.Interfaces;
using ZaldeLio;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Threading;
using UIUtils;
using static UIUtils.ServiceHelper;

namespace ICPSCMDUtil
{
    /// <summary>
    /// Implements IServiceHelper for the command utility. An instance holds no per-command state
    /// beyond its two helper references, so each public call reads the back-end state fresh.
    /// </summary>
    public class ServiceHelper : IServiceHelper
    {
        /// <summary>
        /// Shared by every instance. The static constructor creates it, and the first instance
        /// constructor that finds UIUtils.ServiceHelper.VRModeMobileHotspot null initializes it and
        /// stores it there.
        /// </summary>
        public static IVRModeMobileHotspotLogic _vrModeMobileHotspotLogic;
        /// <summary>
        /// Public static flag that the static constructor sets to false; no method in this class
        /// reads or changes it.
        /// </summary>
        public static bool _isHotspotStateChanged;

        /// <summary>
        /// KAPS back end. Auto-connect, suggested AP, VPN, ACM-corporate, interface-score and
        /// AP-list calls go here, as do the readiness probes at the end of the class.
        /// </summary>
        private KAPSHelper _kaps;
        /// <summary>
        /// UIUtils back end, used for the app-configuration, ACM, prioritization, bandwidth, rule
        /// and VR calls. It is fixed at construction and rejected when null.
        /// </summary>
        private readonly global::UIUtils.ServiceHelper _uiUtilServiceHelper;

        /// <summary>
        /// Runs once, before the first instance is built or any static member is used, so the
        /// hotspot logic exists before any constructor reads it.
        /// </summary>
        static ServiceHelper()
        {
            _vrModeMobileHotspotLogic = new VRModeMobileHotspotLogic();
            _isHotspotStateChanged = false;
        }

        /// <summary>
        /// Stores both helpers first and validates them afterwards. A null argument throws, so no
        /// instance with a missing helper can be obtained.
        /// </summary>
        public ServiceHelper(KAPSHelper kaps, global::UIUtils.ServiceHelper serviceHelper)
        {
            _kaps = kaps;
            _uiUtilServiceHelper = serviceHelper;

            if (_kaps == null)
            {
                throw new ArgumentNullException($"Kaps helper value is null.");
            }

            if (_uiUtilServiceHelper == null)
            {
                throw new ArgumentNullException("Service helper value is null.");
            }

            // The VR commands go through UIUtils.ServiceHelper.VRModeMobileHotspot; hand it this
            // logic when that helper created none.
            if (global::UIUtils.ServiceHelper.VRModeMobileHotspot == null)
            {
                // GetKillerNetworkService is not a member of this class; it is reached through the
                // static import of UIUtils.ServiceHelper. Its result is passed to the shared logic
                // before the logic is published.
                _vrModeMobileHotspotLogic.Initialize(GetKillerNetworkService());
                // Once this property is non-null, later instances skip the whole block, so the
                // shared logic is initialized here only while the property is still empty.
                global::UIUtils.ServiceHelper.VRModeMobileHotspot = _vrModeMobileHotspotLogic;
            }
        }

        /// <summary>
        /// Reads the KAPS service on/off state through the UIUtils helper. The helper reports
        /// failure through its out error code rather than by throwing.
        /// </summary>
        public bool GetKAPSEnabled()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            int error;
            bool isEnabled = _uiUtilServiceHelper.getKAPSServiceEnabled(out error);

            // Only an error code of 1 counts as failure. Any other code returns the reported
            // state, so error 0 with isEnabled false simply returns false.
            if (error == 1)
            {
                ICPSCMDLog.LogError("GetKAPSEnabled - Exception occured while retrieving KAPS State");
                throw new CommandFailureException($"Exception occured while retrieving KAPS State");
            }

            ICPSCMDLog.LogInfo($"GetKAPSEnabled - KAPS Status = {isEnabled}");
            return isEnabled;
        }

        /// <summary>
        /// There is no try block here, so an exception raised inside setKAPSServiceEnabled reaches
        /// the caller unwrapped. Only a false result becomes a CommandFailureException.
        /// </summary>
        public void SetKAPSEnabled(bool isEnable)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            bool isSuccess = _uiUtilServiceHelper.setKAPSServiceEnabled(isEnable);
            ICPSCMDLog.LogInfo($"SetKAPSEnabled - Set KAPS Status success = {isSuccess}");

            if (!isSuccess)
            {
                ICPSCMDLog.LogError("SetKAPSEnabled - Exception occured while retrieving KAPS State");
                throw new CommandFailureException($"Exception occured enabling/disabling KAPS");
            }
        }

        /// <summary>
        /// Needs the KAPS service to be both running and ready, checked in that order with separate
        /// messages. It then returns KAPS's auto-connect flag.
        /// </summary>
        public bool GetBetterNetworkEnabled()
        {
            if (!(_kaps.isServiceRunning()))
            {
                throw new NoServiceException("Intel Connect Service not available.");
            }

            if (!(_kaps.IsServiceReady()))
            {
                throw new NoServiceException("Intel Connect Service not ready.");
            }

            ICPSCMDLog.LogInfo("GetBetterNetworkEnabled - Kaps Ready");

            // The try block starts after the readiness checks, so a NoServiceException from those
            // checks is not rewrapped as a CommandFailureException.
            try
            {
                bool isEnabled = _kaps.getAutoConnect();
                ICPSCMDLog.LogInfo($"GetBetterNetworkEnabled - {isEnabled}");
                return isEnabled;
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"GetBetterNetworkEnabled - {"Exception occured while retrieving Better Network setting"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving Better Network setting", e);
            }
        }

        /// <summary>
        /// The flag goes straight to KAPS's accept-suggested-AP setting after the same running and
        /// ready checks as the Better Network methods.
        /// </summary>
        public void SetSuggestedAP(bool enable)
        {
            if (!(_kaps.isServiceRunning()))
            {
                throw new NoServiceException("Intel Connect Service not available.");
            }

            if (!(_kaps.IsServiceReady()))
            {
                throw new NoServiceException("Intel Connect Service not ready.");
            }

            ICPSCMDLog.LogInfo($"SetSuggestedAP - Kaps Ready");

            try
            {
                ICPSCMDLog.LogInfo("SetSuggestedAP - Set Suggested AP");
                _kaps.SetAcceptSuggestedAP(enable);
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"SetSuggestedAP - {"Exception occured while trying to enable setting of the suggested AP"} - {e}");
                throw new CommandFailureException($"Exception occured while trying to enable setting of the suggested AP", e);
            }
        }

        /// <summary>
        /// Returns KAPS's NotificationInfo unchanged; any failure while fetching it is wrapped.
        /// </summary>
        public NotificationInfo GetSuggestedAP()
        {
            if (!(_kaps.isServiceRunning()))
            {
                throw new NoServiceException("Intel Connect Service not available.");
            }

            if (!(_kaps.IsServiceReady()))
            {
                throw new NoServiceException("Intel Connect Service not ready.");
            }

            ICPSCMDLog.LogInfo($"GetSuggestedAP - Kaps Ready");

            try
            {
                return _kaps.GetSuggestedAP();
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"GetSuggestedAP - {"Exception occured while retrieve the suggested AP"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieve the suggested AP", e);
            }
        }

        /// <summary>
        /// Sets KAPS auto-connect, then records in app configuration whether the setting now
        /// differs from its enabled default.
        /// </summary>
        public void SetBetterNetworkEnabled(bool isEnable)
        {
            if (!(_kaps.isServiceRunning()))
            {
                throw new NoServiceException("Intel Connect Service not available.");
            }

            if (!(_kaps.IsServiceReady()))
            {
                throw new NoServiceException("Intel Connect Service not ready.");
            }

            ICPSCMDLog.LogInfo($"SetBetterNetworkEnabled - Kaps Ready");

            try
            {
                ICPSCMDLog.LogInfo($"SetBetterNetworkEnabled - Set Better Network Enable = {isEnable}");
                _kaps.setAutoConnect(isEnable);

                // Update IsSettingCustomized value in the registry app configuration
                if (isEnable)
                {
                    // The customized flag is the inverse of the request: enabling stores false and
                    // disabling stores true. If setAutoConnect throws, this line is never reached.
                    // If this write throws, auto-connect has already changed while the command
                    // still reports failure.
                    _uiUtilServiceHelper.UpdateSettingsCustomized(false);
                }
                else
                {
                    _uiUtilServiceHelper.UpdateSettingsCustomized(true);
                }
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"SetBetterNetworkEnabled - {"Exception occured enabling/disabling Better Network setting"} - {e}");
                throw new CommandFailureException($"Exception occured enabling/disabling Better Network setting", e);
            }
        }

        /// <summary>
        /// Only checks that the KAPS service is running, not that it is ready. The returned value
        /// is KAPS's ignore-VPN flag as is.
        /// </summary>
        public bool GetVPNAPSelectionEnabled()
        {
            if (!(_kaps.isServiceRunning()))
            {
                throw new NoServiceException("Intel Connect Service not available.");
            }

            try
            {
                bool isEnabled = _kaps.getIgnoreVPN();

                ICPSCMDLog.LogInfo($"GetVPNAPSelectionEnabled - VPN AP Selection Enable = {isEnabled}");
                return isEnabled;
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"GetVPNAPSelectionEnabled - {"Exception occured while retrieving VPN APSelection setting"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving VPN APSelection setting", e);
            }
        }

        /// <summary>
        /// The argument is passed directly to setIgnoreVPN, so true means the ignore-VPN flag is
        /// turned on.
        /// </summary>
        public void SetVPNAPSelectionEnabled(bool isIgnoreEnable)
        {
            if (!(_kaps.isServiceRunning()))
            {
                throw new NoServiceException("Intel Connect Service not available.");
            }

            try
            {
                ICPSCMDLog.LogInfo($"SetVPNAPSelectionEnabled - Set VPNAPSelection = {isIgnoreEnable}");
                _kaps.setIgnoreVPN(isIgnoreEnable);
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"SetVPNAPSelectionEnabled - {"Exception occured enabling/disabling VPN APSelection setting"} - {e}");
                throw new CommandFailureException($"Exception occured enabling/disabling VPN APSelection setting", e);
            }
        }

        /// <summary>
        /// isToastEnabled is a static call returning an int code rather than a bool.
        /// </summary>
        public bool GetNotificationsEnabled()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            int isEnabled = global::UIUtils.ServiceHelper.isToastEnabled();
            ICPSCMDLog.LogInfo($"GetNotificationsEnabled - Notifications Enabled = {isEnabled}");

            // Code -1 means the registry read failed, and code 2 means the app-configuration read
            // failed. Each builds its own inner exception before wrapping.
            if (isEnabled == -1 || isEnabled == 2)
            {
                Exception e = (isEnabled == -1) ?
                    new Exception($"Exception trying to read DefaultToastEnable value from registry") :
                    new Exception($"Exception while retrieving AllowAPNotifications value from app configuration");
                ICPSCMDLog.LogError($"GetNotificationsEnabled - {"Exception occured while retrieving Notification setting"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving Notification setting", e);
            }

            // Only code 1 means enabled; any other non-error code, such as 0, returns false.
            return isEnabled == 1;
        }

        public void SetNotificationsEnabled(bool isEnable)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            // A static call that returns success. The log line after it records the requested
            // value even when the write then fails.
            bool isSuccess = global::UIUtils.ServiceHelper.SetToastEnabled(isEnable);
            ICPSCMDLog.LogInfo($"SetNotificationsEnabled - Set Notifications Enabled = {isEnable}");

            if (!isSuccess)
            {
                Exception e = new Exception($"{"Exception while setting AllowAPNotifications value in app configuration with"} - {isEnable}");
                ICPSCMDLog.LogError($"SetNotificationsEnabled - {"Exception occured enabling/disabling Notification setting"} - {e}");
                throw new CommandFailureException($"Exception occured enabling/disabling Notification setting", e);
            }
        }

        /// <summary>
        /// Restores defaults in a fixed order: turn the KAPS service on, wait, reset the
        /// app-configuration values, then reset KAPS's own defaults. A failure at any step stops
        /// the rest, and earlier steps are not undone.
        /// </summary>
        public void SetDefaultsCommand()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            try
            {
                if (!_uiUtilServiceHelper.setKAPSServiceEnabled(true))
                {
                    throw new Exception($"Exception occured enabling/disabling KAPS");
                }

                // requested by KAPS dev to wait till KAPS service updates the SVCON registry entry before assuming defaults have been restored
                Thread.Sleep(3000);

                // Runs only after the wait, so the configuration reset sees the service state that
                // the first step produced.
                if (!(_uiUtilServiceHelper.ResetDefaultSettings()))
                {
                    throw new Exception($"Exception setting app Configuration values");
                }

                // This KAPS-side reset runs last. Its exceptions are caught below and wrapped like
                // the earlier failures.
                _kaps.ResetServiceDefaults();
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"SetDefaultsCommand - {"Exception occured while resetting defaults"} - {e}");
                throw new CommandFailureException($"Exception occured while resetting defaults", e);
            }
        }

        /// <summary>
        /// Resets only the ICM defaults in app configuration; unlike SetDefaultsCommand, it touches
        /// neither the KAPS service state nor KAPS defaults.
        /// </summary>
        public void SetDefaultsCommandICM()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            try
            {
                if (!(_uiUtilServiceHelper.ResetICMDefaultsSettings()))
                {
                    throw new Exception($"Exception setting app Configuration values");
                }
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"SetDefaultsCommandICM - {"Exception occured while resetting defaults"} - {e}");
                throw new CommandFailureException($"Exception occured while resetting defaults", e);
            }
        }

        /// <summary>
        /// Returns whether ACM is on. The mode is read only when ACM is on, so acmMode stays null
        /// for a disabled ACM.
        /// </summary>
        public bool GetACMSetting(out MyMultiInterfaceMode? acmMode)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            // Assigned before the try block, so the out parameter already has a value if a later
            // read throws.
            acmMode = null;
            bool isEnabled;

            try
            {
                isEnabled = GetACMEnabled();
                ICPSCMDLog.LogInfo($"GetACMSetting - acm status = {isEnabled}");

                if (isEnabled)
                {
                    acmMode = GetACMMode();
                }
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"GetACMSetting - {"Exception occured while retrieving ACM Information"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving ACM Information", e);
            }

            return isEnabled;
        }

        /// <summary>
        /// Records the ACM on/off state, then applies the request through
        /// SetACMCommonFunctionality. On failure it tries to restore the recorded state before
        /// rethrowing.
        /// </summary>
        public void SetACMSetting(bool isACMEnabled, MyMultiInterfaceMode? mode, out bool isBWCToggleProcessed)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            StringBuilder genericMessage = new StringBuilder();
            genericMessage.Append("Exception occured setting ACM");
            bool? initialACMStatus = null;
            isBWCToggleProcessed = false;

            try
            {
                // If this first read throws, initialACMStatus stays null and the catch block skips
                // the revert, since nothing has changed yet.
                initialACMStatus = GetACMEnabled();

                SetACMCommonFunctionality(isACMEnabled, mode, genericMessage, out isBWCToggleProcessed);
            }
            catch (Exception e)
            {
                // The revert runs only when the initial state is known and the current state
                // differs. For example, a start of false and a failure after ACM was switched on
                // calls SetACM(false) in revert mode. A false result from that call adds the note.
                if (initialACMStatus.HasValue && initialACMStatus != GetACMEnabled() && !(SetACM(initialACMStatus.Value, out bool not_used, isRevertOperation: true))) // set revert to skip the throw new exception part on settign ACM
                {
                    genericMessage.Append(" - ");
                    genericMessage.Append("ACM incorrectly updated");
                }

                // genericMessage may already carry a reason appended by SetACMCommonFunctionality,
                // followed by any revert note added above.
                ICPSCMDLog.LogError($"SetACMSetting - {genericMessage.ToString()} - {e}");
                throw new CommandFailureException(genericMessage.ToString(), e);
            }
        }

        /// <summary>
        /// Reads the KAPS ACM-on-corporate-networks flag; only the running check is made, not
        /// readiness.
        /// </summary>
        public bool GetACMCorpSetting()
        {
            if (!(_kaps.isServiceRunning()))
            {
                throw new NoServiceException("Intel Connect Service not available.");
            }

            try
            {
                bool isEnabled = _kaps.isACMCorpEnabled();
                ICPSCMDLog.LogInfo($"GetACMCorpSetting - Is ACM Corp Enabled = {isEnabled}");
                return isEnabled;
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"GetACMCorpSetting - {"Exception occured while retrieving ACM status on corporate setting"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving ACM status on corporate setting", e);
            }
        }

        /// <summary>
        /// Writes the same KAPS flag that GetACMCorpSetting reads, after the same running-only
        /// check.
        /// </summary>
        public void SetACMCorpSetting(bool isEnable)
        {
            if (!(_kaps.isServiceRunning()))
            {
                throw new NoServiceException("Intel Connect Service not available.");
            }

            try
            {
                ICPSCMDLog.LogInfo($"SetACMCorpSetting - Set ACM Corp Enable = {isEnable}");
                _kaps.setACMCorpEnabled(isEnable);
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"SetACMCorpSetting - {"Exception occured enabling/disabling ACM status on corporate networks"} - {e}");
                throw new CommandFailureException($"Exception occured enabling/disabling ACM status on corporate networks", e);
            }
        }

        /// <summary>
        /// Reads EnableUserChanges from app configuration. As in the other readers, error code 1 is
        /// the only failure value.
        /// </summary>
        public bool GetEnableUserChanges()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            int errorCheck;
            bool isEnabled = _uiUtilServiceHelper.GetEnableUserChanges(out errorCheck);

            if (errorCheck == 1)     // Read for EnableUserChanges
            {
                Exception e = new Exception($"Exception while retrieving EnableUserChanges value from app configuration");
                ICPSCMDLog.LogError($"GetEnableUserChanges - {"Exception occured while retrieving Enable User Changes setting"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving Enable User Changes setting", e);
            }

            return isEnabled;
        }

        public void SetEnableUserChanges(bool isEnable)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            // A false result is the only failure signal; there is no try block, so exceptions from
            // the helper propagate unwrapped.
            bool isSuccess = _uiUtilServiceHelper.SetEnableUserChanges(isEnable);
            if (!isSuccess)
            {
                Exception e = new Exception($"{"Exception while setting EnableUserChanges value in app configuration with"} - {isEnable}");
                ICPSCMDLog.LogError($"SetEnableUserChanges - {"Exception occured enabling/disabling Enable User Change"} - {e}");
                throw new CommandFailureException($"Exception occured enabling/disabling Enable User Change", e);
            }
        }

        /// <summary>
        /// The private DisplayGames already throws a CommandFailureException on a read error, so
        /// nothing is wrapped here.
        /// </summary>
        public bool GetDisplayGames()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            return DisplayGames();
        }

        /// <summary>
        /// Disabling Display Games is refused while games are the boosted prioritization mode;
        /// enabling is always passed through to the configuration write.
        /// </summary>
        public void SetDisplayGames(bool isEnable)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            // Replaced, not appended to, when the games-mode guard fires, so the caller sees that
            // specific reason instead of the generic one.
            StringBuilder genericMessage = new StringBuilder($"Exception occured enabling/disabling Display Games");

            try
            {
                if (!(isEnable))      // checking for false to avoid when user sets display games settings to true when prio mode is games - which should be allowed
                {
                    // The returned flag is discarded. initialPrioMode has a value only when
                    // prioritization is on, so the guard blocks only the case of prioritization on
                    // with mode GAME.
                    GetPrioritization(out ModeID? initialPrioMode);

                    if (initialPrioMode.HasValue && initialPrioMode.Value == ModeID.GAME)
                    {
                        ICPSCMDLog.LogInfo($"SetDisplayGames - Unable to switch off display games as boosted prioritization mode is games");
                        genericMessage = new StringBuilder($"Unable to switch off display games as boosted prioritization mode is games"); ;
                        // A bare exception used to jump to the catch block, which logs and wraps
                        // using the message chosen above.
                        throw new Exception();
                    }
                }

                // IsSettingCustomized not to be updated for this request - there is no UI component available for this setting
                if (!(_uiUtilServiceHelper.SetEnableDisplayGames(isEnable)))
                {
                    // Reached when the configuration write returns false; the caller then sees the
                    // generic enabling/disabling message.
                    ICPSCMDLog.LogInfo("SetDisplayGames - Unable to set display games config");
                    throw new Exception();
                }

                // The success log is written only after the configuration write has returned true.
                ICPSCMDLog.LogInfo("SetDisplayGames - successfully set display games");
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"SetDisplayGames - {genericMessage.ToString()} - {e}");
                throw new CommandFailureException(genericMessage.ToString(), e);
            }
        }

        /// <summary>
        /// Builds one map of rules keyed by lower-cased name. Domains use the full name and
        /// processes use only the part after the last backslash. Domains and processes share this
        /// key space.
        /// </summary>
        public Dictionary<string, IProcessDomainInfo> GetProcessDomainList()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            // Created before the try block and returned only on success, so callers never receive
            // a partly built map after an error.
            Dictionary<string, IProcessDomainInfo> processDomainMap = new Dictionary<string, IProcessDomainInfo>();

            try
            {
                // A false return from the helper is turned into an exception so that it takes the
                // same wrapping path as other failures.
                if (!_uiUtilServiceHelper.GetProcessDomainList(out List<IProcessDomainInfo> pdList))
                {
                    throw new Exception($"Exception occured while querying Process or domain list");
                }

                //mapping required else updating back to KAPS doesn't reflect
                if (pdList != null)
                {
                    // Entries with a null or empty Name are skipped without error.
                    foreach (IProcessDomainInfo pd in pdList)
                    {
                        // Always lower pdInfo.Name before using for comparison
                        if (!string.IsNullOrEmpty(pd.Name))
                        {
                            string lowerPDName = pd.Name.ToLower();

                            // The two type checks are independent ifs; an entry whose type is
                            // neither domain nor process is left out of the map.
                            if (pd.Type == ProcessDomainType.eDomain)
                            {
                                // Keys are compared case-sensitively by the dictionary, which is
                                // why every name is lower-cased before use.
                                if (!processDomainMap.ContainsKey(lowerPDName))
                                {
                                    processDomainMap.Add(lowerPDName, pd);
                                }
                                else
                                {
                                    // For duplicate domains - update only if the current entry is not active and to be populated entry is active - most recent modification applied
                                    if (!processDomainMap[lowerPDName].Active)
                                    {
                                        // The stored entry is replaced whenever it is inactive,
                                        // whatever the new entry's state. An active stored entry
                                        // is kept against any later duplicate.
                                        processDomainMap[lowerPDName] = pd;
                                    }
                                }
                            }

                            if (pd.Type == ProcessDomainType.eProcess)
                            {
                                // For example, a path ending in \bin\Game.exe becomes the key
                                // game.exe. A name with no backslash gives LastIndexOf -1, so
                                // Substring(0) keeps the whole name.
                                string currentProcess = lowerPDName.Substring(lowerPDName.LastIndexOf('\\') + 1);

                                if (!processDomainMap.ContainsKey(currentProcess))
                                {
                                    processDomainMap.Add(currentProcess, pd);
                                }
                                else
                                {
                                    // For duplicate processes - update only if the current entry is not active and to be populated entry is active - most recent modification applied
                                    if (!processDomainMap[currentProcess].Active)
                                    {
                                        // Same duplicate rule as for domains. A process whose key
                                        // equals a domain key also collides with that domain
                                        // entry.
                                        processDomainMap[currentProcess] = pd;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A null list is an error, while an empty list gives an empty map without
                    // error.
                    throw new Exception("No Processes and Domains are available");
                }
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"GetProcessDomainList - {"Exception occured while processing domain or Process list"} - {e}");
                // Wraps in a plain Exception rather than a CommandFailureException; RemoveRule and
                // GetRule catch it and wrap it again.
                throw new Exception($"Exception occured while processing domain or Process list", e);
            }

            return processDomainMap;
        }

        /// <summary>
        /// ruleInfo is read as name, priority and bandwidth: element 0 is the name, element 1 the
        /// priority, and element 2 feeds both bandwidth limits. Parse errors and too-short arrays
        /// are thrown inside the try block and wrapped.
        /// </summary>
        public void SetRule(string[] ruleInfo, bool? isDomain)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            try
            {
                // Add/Update an existing rule with given priority
                IProcessDomainInfo ruleToAdd = null;

                // A null isDomain cannot be mapped to a type, so it fails below instead of
                // defaulting.
                if (isDomain.HasValue)
                {
                    ProcessDomainType pdType = isDomain.Value ?
                        ProcessDomainType.eDomain : ProcessDomainType.eProcess;
                    // The rule is built with the literal source value UserDefined; UpdateRule then
                    // adds it or updates an existing rule.
                    ruleToAdd = ProcessDomainInfoFactory.CreateProcessDomainInfo(ruleInfo[0], "UserDefined", pdType);
                    // int.Parse throws FormatException for non-numeric text such as "high", and
                    // OverflowException beyond the Int32 range; both end as a
                    // CommandFailureException.
                    ruleToAdd.Priority = int.Parse(ruleInfo[1]);
                    ruleToAdd.BandwidthLimitUp = int.Parse(ruleInfo[2]);
                    ruleToAdd.BandwidthLimitDown = int.Parse(ruleInfo[2]);

                    if (!(_uiUtilServiceHelper.UpdateRule(ruleToAdd)))
                    {
                        throw new Exception($"Exception occured while updating a rule");
                    }

                    ICPSCMDLog.LogInfo($"SetRule - Rule set for {ruleInfo[0]} with priority {ruleToAdd.Priority} and bandwidthup = {ruleToAdd.BandwidthLimitUp} bandwidth down = {ruleToAdd.BandwidthLimitDown}");
                }
                else
                {
                    throw new Exception($"Unable to determine Process Domain Type");
                }
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"SetRule - {"Exception occured while setting a rule"} - {e}");
                throw new CommandFailureException($"Exception occured while setting a rule", e);
            }
        }

        /// <summary>
        /// Looks up processDomain as a key of GetProcessDomainList. Keys are lower-cased and
        /// process keys hold only file names, so "Game.exe" or a full path will not match
        /// "game.exe".
        /// </summary>
        public bool RemoveRule(string processDomain, bool? isDomain)
        {
            bool isRuleRemoved = false;

            try
            {
                // Also performs the connection check; because this call sits inside the try block,
                // a NoServiceException from it is wrapped as a CommandFailureException.
                var pdList = GetProcessDomainList();

                // An empty list, a missing key or a null entry all return false without an
                // exception; only a lookup error throws.
                if (pdList.Count > 0)
                {
                    if (pdList.ContainsKey(processDomain))
                    {
                        var ruleToRemove = pdList[processDomain];
                        if (ruleToRemove != null)
                        {
                            // Operation fails if current selectedRule is not in the list
                            isRuleRemoved = _uiUtilServiceHelper.RemoveRule(ruleToRemove);

                            if (!isRuleRemoved)
                            {
                                ICPSCMDLog.LogInfo("RemoveRule : Failed to remove rule on " + processDomain);
                            }
                            else
                            {
                                ICPSCMDLog.LogInfo("RemoveRule : successfully removed rule on " + processDomain);
                            }
                        }
                    }
                    else
                    {
                        ICPSCMDLog.LogInfo("RemoveRule - " + processDomain + " is not in the list of existing Process Domain list");
                    }
                }
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"RemoveRule - {"Exception occured while retrieving a rule"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving a rule", e);
            }

            return isRuleRemoved;
        }

        // Use to get Proirity of existing rule for testing purpose - may be useful for tracking changes in test cases
        public bool GetRule(string processDomain, out int priority)
        {
            bool isRuleFound = false;
            priority = -1;

            try
            {
                var pdList = GetProcessDomainList();

                if (pdList.Count > 0)
                {
                    if (pdList.ContainsKey(processDomain))
                    {
                        var existingRule = pdList[processDomain];
                        if (existingRule != null)
                        {
                            // The priority is copied from the map entry; for duplicate keys, this
                            // is the entry kept by the duplicate rule in GetProcessDomainList.
                            priority = existingRule.Priority;
                            isRuleFound = true;
                        }
                    }
                    else
                    {
                        ICPSCMDLog.LogInfo("GetRule - " + processDomain + " is not in the list of existing Process Domain list");
                    }
                }
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"GetRule - {"Exception occured while retrieving a rule"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving a rule", e);
            }

            return isRuleFound;
        }

        /// <summary>
        /// Also called by SetACMCommonFunctionality, so the ACM setters repeat the connection check
        /// through it.
        /// </summary>
        public int GetNumberOfConnectedInterfaces()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            return _uiUtilServiceHelper.numOfConnectedInterfaces();
        }

        /// <summary>
        /// Requires KAPS to be running and ready, then returns KAPS's scored interface list as is.
        /// </summary>
        public List<IfaceInfo> GetAllInterfacesWithScores()
        {
            if (!(_kaps.isServiceRunning()))
            {
                throw new NoServiceException("Intel Connect Service not available.");
            }

            if (!(_kaps.IsServiceReady()))
            {
                throw new NoServiceException("Intel Connect Service not ready.");
            }

            ICPSCMDLog.LogInfo($"GetAllInterfacesWithScores - Kaps Ready");

            try
            {
                List<IfaceInfo> interfaceList = _kaps.getInterfaceScores();
                // The count is read inside the try block, so an exception at this point is wrapped
                // like a failed KAPS call.
                ICPSCMDLog.LogInfo($"All Interface Count from KAPS GetIFScores = {interfaceList.Count}");
                return interfaceList;
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"GetAllInterfacesWithScores - {"Exception occured while retrieving all Interface information"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving all Interface information", e);
            }
        }

        /// <summary>
        /// The source call is outside the try block, so its NoServiceException or
        /// CommandFailureException passes through unchanged. Only the connected filter below is
        /// wrapped.
        /// </summary>
        public List<IfaceInfo> ConnectedInterfacesWithScores(string interfaceType)
        {
            List<IfaceInfo> listWithFilter = AllInterfacesWithScoresByInterfaceType(interfaceType);

            try
            {
                // Keeps entries whose connected flag is true; the order of the source list is
                // preserved.
                var connectedInterfaceList = (listWithFilter.Where(i => i.connected == true)).ToList();
                ICPSCMDLog.LogInfo($"Connected Interface count = {connectedInterfaceList.Count}");
                return connectedInterfaceList;
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"ConnectedInterfacesWithScores - {"Exception occured processing Interface information"} - {e}");
                throw new CommandFailureException($"Exception occured processing Interface information", e);
            }
        }

        /// <summary>
        /// Filters only when the list is non-empty and a type is given. A null or empty
        /// interfaceType returns every interface.
        /// </summary>
        public List<IfaceInfo> AllInterfacesWithScoresByInterfaceType(string interfaceType)
        {
            List<IfaceInfo> allInterfaceList = GetAllInterfacesWithScores();

            try
            {
                // Interface check
                if (allInterfaceList.Count > 0 && !string.IsNullOrEmpty(interfaceType))
                {
                    // FilterInterfaces compares with string.Equals, which is case-sensitive, so
                    // interfaceType must match the description text exactly.
                    return FilterInterfaces(interfaceType, allInterfaceList);
                }
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"AllInterfacesWithScoresByInterfaceType - {"Exception occured processing Interface information"} - {e}");
                throw new CommandFailureException($"Exception occured processing Interface information", e);
            }

            return allInterfaceList;
        }

        /// <summary>
        /// showHideAuthorized selects access points: true keeps those with a profile, false keeps
        /// those without one, and null keeps all. The result is sorted by dscore, highest first.
        /// </summary>
        public List<APInfo> GetWifiAPlist(bool? showHideAuthorized)
        {
            if (!(_kaps.isServiceRunning()))
            {
                throw new NoServiceException("Intel Connect Service not available.");
            }

            if (!(_kaps.IsServiceReady()))
            {
                throw new NoServiceException("Intel Connect Service not ready.");
            }

            ICPSCMDLog.LogInfo($"GetWifiAPlist - Kaps Ready");

            try
            {
                // The AP objects returned by KAPS are modified below, so the zeroed scores are
                // visible to anything else holding them.
                List<APInfo> apList = _kaps.getAPs(false);
                ICPSCMDLog.LogInfo($"GetWifiAPlist - AP List count from getaps = {apList.Count}");

                List<APInfo> apListFiltered = new List<APInfo>();
                foreach (APInfo ap in apList)
                {
                    // Access points with no SSID get a dscore of 0, which places them at or near
                    // the end of the sorted list.
                    if (string.IsNullOrEmpty(ap.SSID))
                    {
                        ap.dscore = 0;
                    }

                    // This check is done to keep the same format as it was being done earlier - for listing authorized and unauthorized APs
                    if (showHideAuthorized != null)
                    {
                        // Compares a bool with a bool? using lifted equality; showHideAuthorized
                        // is known to be non-null here.
                        if (ap.hasProfile == showHideAuthorized)
                        {
                            apListFiltered.Add(ap);
                        }
                    }
                    else
                    {
                        apListFiltered.Add(ap);
                    }
                }

                // Ordering in the descending order of Dscores
                List<APInfo> orderedApList = (from i in apListFiltered
                                              orderby i.dscore descending
                                              select i).ToList();

                return orderedApList;
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"GetWifiAPlist - {"Exception occured while retrieving APlist"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving APlist", e);
            }
        }

        /// <summary>
        /// Same shape as GetACMSetting: the mode is read only when prioritization is on, so
        /// prioritizationMode stays null otherwise.
        /// </summary>
        public bool GetPrioritization(out ModeID? prioritizationMode)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            prioritizationMode = null;
            bool isEnabled;

            try
            {
                isEnabled = GetPrioritizationEnabled();
                ICPSCMDLog.LogInfo($"GetPrioritization - Is Prioritization Enabled - {isEnabled}");

                if (isEnabled)
                {
                    prioritizationMode = GetPrioMode();
                }
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"GetPrioritization - {"Exception occured while retrieving Prioritization Information"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving Prioritization Information", e);
            }

            return isEnabled;
        }

        /// <summary>
        /// Toggles prioritization. When turning it on, it moves ACM to AUTO where needed, rejects
        /// games mode while games are hidden, and then sets the mode. Before any change it records
        /// the prioritization state and the ACM mode so that the catch block can restore both.
        /// </summary>
        public void SetPrioritization(bool isPrioEnabled, ModeID? prioMode, out bool isACMAutoModeProcessed, out bool isACMEnableProcessed)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            StringBuilder genericMessage = new StringBuilder();
            genericMessage.Append("Exception occured modifying Prioritization");
            isACMAutoModeProcessed = false;
            bool? initialPrioStatus = null;
            MyMultiInterfaceMode? initialACMMode = null;

            try
            {
                initialPrioStatus = GetPrioritizationEnabled();
                initialACMMode = GetACMMode();
                // Both initial values are read before anything is changed; if either read throws,
                // the values that are still null make the catch skip the matching revert.
                ICPSCMDLog.LogInfo($"SetPrioritization - Initial value of Is Prioritization Enabled - {initialPrioStatus}, initial ACM Mode = {initialACMMode}");

                // Toggle Prioritization
                if (!(_uiUtilServiceHelper.TogglePrioritization(isPrioEnabled, out isACMEnableProcessed)))
                {
                    throw new Exception($"Exception occured while switching Priotization on/off");
                }

                // isACMEnableProcessed is assigned only by the TogglePrioritization call; on an
                // exception before it, the method exits by throwing, so the out value is never
                // observed.
                ICPSCMDLog.LogInfo($"SetPrioritization - Toggle Prioritization successful, enable value = {isPrioEnabled}");

                // Turning prioritization off stops after the toggle; mode and ACM are left
                // untouched.
                if (isPrioEnabled)
                {
                    ICPSCMDLog.LogInfo($"SetPrioritization - Priority Mode = {prioMode}");

                    // SetACM() call is not needed - this is called in toggle prioritization for on/off cases:
                    // If user is trying to enable prioritization, set the ACM mode to auto if mode is defaults or games mode
                    if (prioMode != ModeID.DEFAULT && initialACMMode != MyMultiInterfaceMode.AUTO)
                    {
                        // Any mode other than DEFAULT moves ACM to AUTO unless it already is AUTO.
                        // For example, GAME with a MANUAL ACM switches ACM to AUTO and sets
                        // isACMAutoModeProcessed, while DEFAULT leaves ACM as it is.
                        ICPSCMDLog.LogInfo($"SetPrioritization - SET ACM to Auto if prioritization mode is not auto");
                        SetACMMode(MyMultiInterfaceMode.AUTO);
                        isACMAutoModeProcessed = true;
                    }

                    // HideGames true means the Display Games setting is off, so a GAME request
                    // fails here after the toggle and the ACM change. The catch block then tries
                    // to undo both.
                    if (prioMode == ModeID.GAME && HideGames())
                    {
                        if (_uiUtilServiceHelper.isVPro())
                        {
                            // The only difference on vPro systems is the wording of the reason
                            // shown to the caller.
                            genericMessage = new StringBuilder($"Unable to boost priority of games mode as display games setting is not enabled on this Vpro system");
                        }
                        else
                        {
                            genericMessage = new StringBuilder($"Unable to boost priority of games mode as display games setting is disabled on this system");
                        }
                        throw new Exception();
                    }

                    // Runs for every successful enable, even when prioritization was already on
                    // with the same mode.
                    SetPrioMode(prioMode.Value);
                    // Not placing it under !initialPrioStatus, user would want us to update anyways on success case
                }
            }
            catch (Exception e)
            {
                // Restores prioritization first, using the overload without an out parameter, and
                // only when the current state differs from the recorded one. A false result adds a
                // note to the message.
                if (initialPrioStatus != null && initialPrioStatus != GetPrioritizationEnabled() &&
                    !_uiUtilServiceHelper.TogglePrioritization(initialPrioStatus.Value))
                {
                    genericMessage.Append(" - ");
                    genericMessage.Append("Prioritization incorrectly updated");
                }
               
                // Restores the ACM mode afterwards, in revert mode so that a failed write appends
                // a note instead of throwing out of the catch block.
                if (initialACMMode != null && initialACMMode != GetACMMode() && !(SetACMMode(initialACMMode.Value, isRevertOperation: true)))
                {
                    genericMessage.Append(" - ");
                    genericMessage.Append("Error while updating prioritization - ACM and Prioritization were not updated in sync");
                }

                ICPSCMDLog.LogError($"SetPrioritization - {genericMessage.ToString()} - {e}");
                throw new CommandFailureException(genericMessage.ToString(), e);
            }
        }

        /// <summary>
        /// Returns the saved manual ACM mapping. It fails when ACM is off or not in MANUAL mode,
        /// and when the mapping is empty. These mode and state reads are outside any try block, so
        /// their plain exceptions reach the caller unwrapped.
        /// </summary>
        public List<ZaldeLio.IMultiInterfacePriority> GetMultiInterfacePriorities()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            // The mode is read first; because of the short-circuit, the enabled flag is read only
            // when the mode is MANUAL.
            if (GetACMMode() != MyMultiInterfaceMode.MANUAL || !(GetACMEnabled()))
            {
                ICPSCMDLog.LogError($"GetMultiInterfacePriorities - Unable to display manual acm configuration as acm is off or acm mode is not 'Manual'. Try command after setting ACM mode to Manual using 'Set ManualACM' command");
                throw new CommandFailureException($"Unable to display manual acm configuration as acm is off or acm mode is not 'Manual'. Try command after setting ACM mode to Manual using 'Set ManualACM' command");
            }

            // Only the list's count decides the outcome here; the out error code does not affect
            // the result.
            List<IMultiInterfacePriority> multiInterfaceMapping = _uiUtilServiceHelper.getMultiInterfaceMapping(out int err);

            if (multiInterfaceMapping.Count == 0)
            {
                throw new CommandFailureException("No Manual configuration settings have been identified. Set ManualACM configuration using 'Set ManualACM' command. Expected Argument format: category=macaddress,category=macaddress,category=macaddress,category=macaddress");
            }

            return multiInterfaceMapping;
        }

        /// <summary>
        /// Returns the service's interfaces whose Connected flag is true, in the order the service
        /// listed them.
        /// </summary>
        public List<INetworkInterfaceInfo> ConnectedInterfaces()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            // Get connected interfaces
            List<INetworkInterfaceInfo> listIF = _uiUtilServiceHelper.getInterfaceList();
            ICPSCMDLog.LogInfo($"ConnectedInterfaces - Count of all interfaces from Network service - {listIF.Count}");

            List<INetworkInterfaceInfo> listIFConnected = (listIF.Where(i => i.Connected == true)).ToList();       // filter by connected
            return listIFConnected;
        }

        /// <summary>
        /// Same source as ConnectedInterfaces, but without the connected filter.
        /// </summary>
        public List<INetworkInterfaceInfo> AllInterfaces()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            List<INetworkInterfaceInfo> listIF = _uiUtilServiceHelper.getInterfaceList();
            ICPSCMDLog.LogInfo($"ConnectedInterfaces - Count of all interfaces from Network service - {listIF.Count}");

            return listIF;
        }

        /// <summary>
        /// Turns ACM on in MANUAL mode, forces the prioritization mode to DEFAULT, then saves one
        /// mapping entry per requested interface. On failure it restores the ACM state, ACM mode
        /// and prioritization mode, in that order, from the values recorded before the change.
        /// </summary>
        public void SetMultiInterfacePriority(List<InterfacePriority> ifacePrio, out bool isPrioDefaultModeSet)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            StringBuilder genericMessage = new StringBuilder();
            genericMessage.Append("Exception occured modifying Manual ACM Configuration");
            isPrioDefaultModeSet = false;
            bool? initialACMStatus = null;
            ModeID? initialPrioMode = null;
            MyMultiInterfaceMode? initialAcmMode = null;

            try
            {
                initialACMStatus = GetACMEnabled();
                initialPrioMode = GetPrioMode();
                initialAcmMode = GetACMMode();
                ICPSCMDLog.LogInfo($"SetMultiInterfacePriority - initialACMStatus = {initialACMStatus}, initialPrioMode - {initialPrioMode}, initialAcmMode = {initialAcmMode}");

                // Requires more than one connected interface and switches ACM on before setting
                // MANUAL. Its reason text is appended to genericMessage.
                SetACMCommonFunctionality(true, MyMultiInterfaceMode.MANUAL, genericMessage, out bool not_used);     // output param not used

                // For example, a recorded GAME mode is changed to DEFAULT and isPrioDefaultModeSet
                // becomes true; a recorded DEFAULT leaves both untouched.
                if (initialPrioMode.HasValue && initialPrioMode.Value != ModeID.DEFAULT)
                {
                    SetPrioMode(ModeID.DEFAULT);
                    isPrioDefaultModeSet = true;
                }

                List<IMultiInterfacePriority> listToSet = new List<IMultiInterfacePriority>();      // list of IMultiInterfacePriority is finally set in config
                foreach (InterfacePriority cur in ifacePrio)
                {
                    // Queried again on every pass, so each entry is matched against the connected
                    // interfaces at that moment, and each call repeats the connection check.
                    List<INetworkInterfaceInfo> listOfConnectedInterfaces = ConnectedInterfaces();
                    // Each entry pairs the requested priority with a MAC address; the helper
                    // receives the connected list to resolve that address.
                    listToSet.Add(_uiUtilServiceHelper.CreateMultiIFPrio(cur.priority, cur.MacAddress, listOfConnectedInterfaces));
                }

                // The mapping is saved in one call after all entries are built, so a failure while
                // building leaves the stored mapping unchanged.
                if (!_uiUtilServiceHelper.setMultiInterfaceMapping(listToSet))
                {
                    throw new Exception($"Unable to save manual acm configuration");
                }
            }
            catch (Exception e)
            {
                // Each revert runs only when its recorded value exists and differs from the
                // current value. The three checks are independent, so one failed revert does not
                // stop the others.
                if (initialACMStatus != null && initialACMStatus != GetACMEnabled() &&
                    !(SetACM(initialACMStatus.Value, out bool not_used, isRevertOperation: true)))
                {
                    genericMessage.Append(" - ");
                    genericMessage.Append("ACM incorrectly updated");
                }
                
                if (initialAcmMode != null && initialAcmMode != GetACMMode() && !(SetACMMode(initialAcmMode.Value, isRevertOperation: true)))
                {
                    genericMessage.Append(" - ");
                    genericMessage.Append("Error while updating prioritization - ACM and Prioritization were not updated in sync");
                }

                // Restores the prioritization mode replaced by the DEFAULT forced above; a failed
                // write appends its own note.
                if (initialPrioMode != null && initialPrioMode != GetPrioMode() && !(SetPrioMode(initialPrioMode.Value, isRevertOperation: true)))
                {
                    genericMessage.Append(" - ");
                    genericMessage.Append("Error while updating ACM - ACM and Prioritization were not updated in sync");
                }

                ICPSCMDLog.LogError($"SetMultiInterfacePriority - {genericMessage.ToString()} - {e}");
                throw new CommandFailureException(genericMessage.ToString(), e);
            }
        }

        /// <summary>
        /// Reads the automatic bandwidth-testing flag; error code 1 is turned into an exception and
        /// wrapped with the generic message.
        /// </summary>
        public bool GetAutoBandwidthEnabledSetting()
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            bool isEnabled;

            try
            {
                isEnabled = _uiUtilServiceHelper.isDynamicBWTestingEnabled(out int error);

                if (error == 1)
                {
                    throw new Exception("Exception occured while retrieving Auto Bandwidth setting on/off");
                }

                ICPSCMDLog.LogInfo($"GetAutoBandwidthEnabledSetting - Auto Bandwidth Enabled = {isEnabled}");
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"GetAutoBandwidthEnabledSetting - {"Exception occured while retrieving Auto Bandwidth Information"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving Auto Bandwidth Information", e);
            }

            return isEnabled;
        }

        /// <summary>
        /// Enabling first applies the service's default bandwidth limits when it reports any, then
        /// turns automatic testing on. Disabling only turns testing off and leaves the limits as
        /// they are.
        /// </summary>
        public void SetAutoBandwidthEnabled(bool isEnable)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            StringBuilder genericMessage = new StringBuilder("Exception occured setting Auto Bandwidth setting");

            try
            {
                if (isEnable)
                {
                    bool isThereNetworkingInfo = _uiUtilServiceHelper.GetDefaultNetworkInterfaceLimits(out long downloadBandwidth, out long uploadBandwidth);
                    ICPSCMDLog.LogInfo($"SetAutoBandwidthEnabled - get default bandwidth limits - download = {downloadBandwidth}, upload = {uploadBandwidth}");

                    // Because of the short-circuit, SetBWLimits is called only when defaults were
                    // found; a result of -1 counts as failure. With no defaults found, enabling
                    // goes ahead without setting limits.
                    if (isThereNetworkingInfo && _uiUtilServiceHelper.SetBWLimits(downloadBandwidth, uploadBandwidth) == -1)
                    {
                        genericMessage.Append(" - Exception occured setting default bandwidth limit on enabling auto bandwidth");
                        throw new Exception();
                    }
                }

                // Reached for both enable and disable. Error code 1 fails with the generic
                // message, or with the limit reason already appended during enabling.
                _uiUtilServiceHelper.setDynamicBWTestingEnabled(isEnable, out int error);
                if(error == 1)
                {
                    throw new Exception();
                }
            }
            catch(Exception e)
            {
                ICPSCMDLog.LogError($"SetAutoBandwidthEnabled - {genericMessage.ToString()} - {e}");
                throw new CommandFailureException(genericMessage.ToString(), e);
            }
        }

        /// <summary>
        /// Returns the helper's success flag. The limits are converted from bits per second to
        /// megabits per second even when that flag is false.
        /// </summary>
        public bool GetBandwidthLimit(out decimal mbpsdown, out decimal mbpsup)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            bool success;
            
            try
            {
                // mbpsdown/mbpsup is set in the below fn
                success = _uiUtilServiceHelper.GetBWLimits(out long downloadLimit, out long uploadLimit);
                // The conversion helper is reached through the static import of
                // UIUtils.ServiceHelper.
                mbpsdown = BitsPerSecondToMegaBitsPerSecond(downloadLimit);
                mbpsup = BitsPerSecondToMegaBitsPerSecond(uploadLimit);
                ICPSCMDLog.LogInfo($"GetBandwidthLimit - Bandwidth limits - download = {mbpsdown}, upload = {mbpsup}");
            }
            catch(Exception e)
            {
                ICPSCMDLog.LogError($"GetBandwidthLimit - {"Exception occured while retrieving bandwidth limits"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving bandwidth limits", e);
            }
            
            return success;
        }

        /// <summary>
        /// Fails without changing anything while automatic bandwidth testing is on. Otherwise it
        /// converts both values to bits per second and stores them.
        /// </summary>
        public void SetBandwidthLimit(decimal mbpsdown, decimal mbpsup)
        {
            if (!(_uiUtilServiceHelper.isServiceConnected()))
            {
                throw new NoServiceException("Intel Connectivity Network Service not available.");
            }

            StringBuilder genericMessage = new StringBuilder("Exception occured while setting bandwidth limit");
            
            try
            {
                // Check dynamic bw testing is not enabled
                bool isAutoBandwidthEnabled = _uiUtilServiceHelper.isDynamicBWTestingEnabled();
                // This overload of isDynamicBWTestingEnabled gives no error code, so only its bool
                // result decides whether manual limits are refused.
                ICPSCMDLog.LogInfo($"SetBandwidthLimit - Auto Bandwidth enabled =  {isAutoBandwidthEnabled}");

                if (isAutoBandwidthEnabled)
                {
                    genericMessage.Append(" - Unable to set bandwidth limits as auto bandwidth setting is enabled. Try command after disabling auto bandwidth");
                    throw new Exception();
                }

                // A result of -1 is the only failure signal; the appended text records that no
                // connected network information was found.
                if (_uiUtilServiceHelper.SetBWLimits(MegaBitsPerSecondToBitsPerSecond(mbpsdown), MegaBitsPerSecondToBitsPerSecond(mbpsup)) == -1)
                {
                    genericMessage.Append(" - Exception occured while setting bandwidth limit as there was no connected network information found");
                    throw new Exception();
                }
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"SetBandwidthLimit - {genericMessage.ToString()} - {e}");
                throw new CommandFailureException(genericMessage.ToString(), e);
            }
        }

        /// <summary>
        /// Returns the helper's hide-games flag directly; its out error code does not affect the
        /// result. SetPrioritization uses this to block games mode.
        /// </summary>
        public bool HideGames()
        {
            int err;
            bool returnVal = _uiUtilServiceHelper.HideGames(out err);
            return returnVal;
        }

        /// <summary>
        /// Makes no service-connection check. Error code 1 is the only failure, reported directly
        /// as a CommandFailureException.
        /// </summary>
        public bool GetVRMode()
        {
            bool isEnabled = _uiUtilServiceHelper.GetVRModeConfigAttribute(out int error);

            if (error == 1)
            {
                throw new CommandFailureException($"Exception occured while retrieving VR Mode");
            }

            return isEnabled;
        }

        /// <summary>
        /// Reads the current VR-mode attribute and passes it with the requested value to the core
        /// SetVRMode call. Only after that succeeds does it store the requested value as the
        /// attribute.
        /// </summary>
        public void SetVRMode(bool isEnable)
        {
            StringBuilder genericMessage = new StringBuilder($"Exception occured enabling/disabling VR Mode");

            try
            {
                // Set Dual Receive Idle to reverse value of current value overriding current settings, if unable to retrieve initial VR Mode value - break as core service could be unresponsive
                bool isDualReceiveIdleEnabled = _uiUtilServiceHelper.GetVRModeConfigAttribute(out int vrLoadError);

                if (vrLoadError == 1)
                {
                    genericMessage.Append(" - Exception occured while setting VRMode atribute config attribute");
                    throw new Exception();
                }

                // Receives both the requested state and the previously stored attribute value, in
                // that order.
                if (!(_uiUtilServiceHelper.SetVRMode(isEnable, isDualReceiveIdleEnabled)))
                {
                    genericMessage.Append(" - Operation failed while setting core functionality on VR mode");
                    throw new Exception();
                }

                // Used argument instead of reverting operation by getting the value and toggling it - to reduce repetition - reduce chances of failures
                if (!(_uiUtilServiceHelper.SetVRModeConfigAttribute(isEnable)))
                {
                    Exception e = new Exception($"{"Exception while setting EnableUserChanges value in app configuration with"} - {isEnable}");
                    // This CommandFailureException is caught by the catch block below and wrapped
                    // again with the generic VR Mode message.
                    throw new CommandFailureException($"Exception occured while setting VRMode config attribute", e);
                }
            }
            catch (Exception e)
            {
                ICPSCMDLog.LogError($"SetVRMode - {genericMessage.ToString()} - {e}");
                throw new CommandFailureException(genericMessage.ToString(), e);
            }
        }

        // Repurposed/Common Functionality - Start
        private List<IfaceInfo> FilterInterfaces(string interfaceType, List<IfaceInfo> interfaceList)
        {
            return interfaceList.Where(i => InterfaceInfoUtility.GetIfTypeDescription(i.ifType).Equals(interfaceType)).ToList();
        }

        /// <summary>
        /// Called inside try blocks by the ACM and prioritization setters, so its plain exception
        /// is logged and wrapped there. In the GetMultiInterfacePriorities check and in the revert
        /// conditions of catch blocks it is not wrapped.
        /// </summary>
        private bool GetACMEnabled()
        {
            // If error occured while reading ACM config - throw an exception
            bool isEnabled = _uiUtilServiceHelper.isMultiInterfaceEnabled(out int error);

            if (error == 1)
            {
                throw new Exception($"Exception occured while retrieving ACM setting on/off");
            }

            return isEnabled;
        }

        /// <summary>
        /// Prioritization on/off read; like GetACMEnabled, error code 1 becomes a plain exception
        /// for the caller to wrap.
        /// </summary>
        private bool GetPrioritizationEnabled()
        {
            // If error occured while reading Prioritization config from ServiceConfig - throw an exception
            bool isEnabled = _uiUtilServiceHelper.isBWCEnabled(out int error);

            if (error == 1)
            {
                throw new Exception($"Exception occured while retrieving Prioritization status");
            }

            return isEnabled;
        }

        /// <summary>
        /// ACM mode read; error code 1 throws, and any other code returns the reported mode.
        /// </summary>
        private MyMultiInterfaceMode GetACMMode()
        {
            MyMultiInterfaceMode mode = _uiUtilServiceHelper.getMultiInterfaceMode(out int error);

            // If error occured while reading 'MultiIFMode' - throw an exception
            if (error == 1)
            {
                throw new Exception($"Exception occured while retrieving ACM Mode");
            }

            return mode;
        }

        private ModeID GetPrioMode()
        {
            // getSavedCategoryMode also returns a saved manual value through an out parameter;
            // only the returned mode is used.
            ModeID prioMode = _uiUtilServiceHelper.getSavedCategoryMode(out ModeID savedManualPrio, out int error);

            // If error occured while reading 'Mode' from ServiceConfig - throw an exception
            if (error == 1)
            {
                throw new Exception($"Exception occured while retrieving Prioritization Mode");
            }

            return prioMode;
        }

        /// <summary>
        /// isRevertOperation suppresses the throw and returns false instead, so catch blocks can
        /// attempt a restore and append a note without leaving the catch early.
        /// </summary>
        private bool SetACM(bool isEnable, out bool isBWCToggleProcessed, bool isRevertOperation = false)
        {
            if (isEnable) { StaticLogger.logger.SendInfo("SetACM - Switching on ACM and turning on prioritization if it is not already ON"); }

            // isBWCToggleProcessed comes straight from the helper; SetACMSetting passes it back to
            // its caller.
            bool success = _uiUtilServiceHelper.setDoubleConnectEnabled(isEnable, out isBWCToggleProcessed);

            // If error occured while setting ACM config - throw an exception
            if (!success && !isRevertOperation)
            {
                throw new Exception($"Exception occured while setting ACM on/off");
            }

            return success;
        }

        /// <summary>
        /// Same revert convention as SetACM: a normal call throws on failure, while a revert call
        /// returns false.
        /// </summary>
        private bool SetACMMode(MyMultiInterfaceMode mode, bool isRevertOperation = false)
        {
            bool success = _uiUtilServiceHelper.setMultiInterfaceMode(mode);

            if (!success && !isRevertOperation)
            {
                throw new Exception($"Exception occured while setting ACM mode");
            }

            return success;
        }

        /// <summary>
        /// Logs the requested mode before checking success, so the log shows the attempted mode
        /// even when the write fails.
        /// </summary>
        private bool SetPrioMode(ModeID prioMode, bool isRevertOperation = false)
        {
            bool success = _uiUtilServiceHelper.setMode(prioMode);
            ICPSCMDLog.LogInfo($"SetPrioMode - Set PrioMode = {prioMode} ");

            if (!success && !isRevertOperation)
            {
                throw new Exception($"Exception occured while boosting priority of mode");
            }

            return success;
        }

        // DisplayGames returns if Display Games setting is enabled, throws an exception if it a service error
        private bool DisplayGames()
        {
            // The helper returns an int; only 1 means enabled and every other value means
            // disabled, unless the error code is 1.
            int isEnabled = _uiUtilServiceHelper.GetDisplayGames(out int errorCheck);

            if (errorCheck == 1)     // Read for EnableDisplayGames
            {
                Exception e = new Exception($"Exception while retrieving EnableDisplayGames value from app configuration");
                ICPSCMDLog.LogError($"DisplayGames - {"Exception occured while retrieving Display Games setting"} - {e}");
                throw new CommandFailureException($"Exception occured while retrieving Display Games setting", e);
            }

            StaticLogger.logger.SendInfo($"ICPSCMD : DisplayGames = {isEnabled}");
            return isEnabled == 1;
        }

        /// <summary>
        /// Shared by SetACMSetting and SetMultiInterfacePriority. It needs at least two connected
        /// interfaces, sets ACM on or off, and when turning ACM on also sets the requested mode.
        /// Each failure reason is appended to the caller's genericMessage.
        /// </summary>
        private void SetACMCommonFunctionality(bool isACMEnabled, MyMultiInterfaceMode? mode, StringBuilder genericMessage, out bool isBWCToggleProcessed)
        {
            int connectedInterfaces = GetNumberOfConnectedInterfaces();
            ICPSCMDLog.LogInfo($"SetACMCommonFunctionality - Number of Connected Interfaces = {connectedInterfaces}");
            // For example, 1 connected interface fails here before anything changes, and 2
            // proceeds.
            if (connectedInterfaces <= 1)
            {
                genericMessage.Append(" - ACM requires more than one network interface to be connected to the PC");
                throw new Exception();
            }

            // ACM is switched on before the mode is checked, so a missing mode fails after a
            // change; the caller's catch block then restores the recorded ACM state.
            SetACM(isACMEnabled, out isBWCToggleProcessed);

            if (isACMEnabled) // if isACMEnabled is false, no points proceeding
            {
                if (!mode.HasValue)
                {
                    genericMessage.Append(" - Mode is required when switching on ACM");
                    throw new Exception();
                }

                // Throws on a false result; the caller's revert then restores the ACM state, and
                // in SetMultiInterfacePriority the mode as well.
                SetACMMode(mode.Value);
            }
        }

        // KAPS Service Versioning - Start
        public int IsVRLegacyMode()
        {
            // Returns the RegistryHelper value unchanged as an int.
            return RegistryHelper.IsVrLegacyMode();
        }

        /// <summary>
        /// Returns 1 when KAPS reports ready and 0 otherwise. An exception is logged and also gives
        /// 0, so callers never see it.
        /// </summary>
        public int IsKapsReady()
        {
            try
            {
                if(_kaps.IsServiceReady())
                {
                    return 1;
                }
            }
            catch(Exception)
            {
                ICPSCMDLog.LogError("IsKapsReady - Exception occured in reading IsReady flag from kaps");
            }

            return 0;
        }

        /// <summary>
        /// Same 1/0 convention as IsKapsReady, applied to the KAPS pipe-running flag; exceptions
        /// are logged and give 0.
        /// </summary>
        public int IsKapsPipeRunning()
        {
            try
            {
                if(_kaps.IsPipeRunning())
                {
                    return 1;
                }
            }
            catch(Exception)
            {
                ICPSCMDLog.LogError("IsKapsReady - Exception occured in reading IsPipeRunning flag from kaps");
            }

            return 0;
        }
        // KAPS Service Versioning - End
    }
}
