namespace EvlaVan
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Security.Principal;
	using System.Text;
	using System.Diagnostics;
	using System.ServiceProcess;
	using System.Runtime.Serialization.Json;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Security.Permissions;
	using NativeWifi;


	/// <summary>
	/// Static state shared by the whole library: cached registry values, the service-running cache,
	/// the client callback and the two notification threads.
	/// </summary>
	internal class MAIN
	{
		private static String _Tok = "";
		internal static bool UnauthorizedPipeAccess = false;

		public static Mutex DataStateMutex = new Mutex();
		public static Mutex ConfigWriteMutex = new Mutex();
		private static bool ServiceRunning = false;

		// last emitted data
		internal static int SelectedIndex = 0;
		internal static String SelectedGuid = "";
		internal static Guid SelectedGuidAsGuid = new Guid(new byte[16]);
		internal static UInt64 BootCounter = 0;
		internal static String APSVersionString = "";
		internal static String UFIVersionString = "";
		/// <summary>
		/// Starts at UInt64.MaxValue rather than 0; GetPIEAPIVersion returns whatever the registry
		/// read leaves in this field.
		/// </summary>
		internal static UInt64 PIEAPIVersionNumber = UInt64.MaxValue;
		internal static UInt64 PIEAPIVersionNumberMIN = UInt64.MaxValue;
		internal static UInt64 UsingDriverScoring = 0;
		internal static UInt64 NumWifiAdapters = 0;
		internal static UInt64 MaxScoreDefault = 0;
		internal static String SystemGuidString = "";
		internal static String PIEAPIStatusString = "";
		internal static String _IWSDKVersionString = "";
		internal static String DBSPrimaryAdapterGuidString = "";
		internal static String ProfileNetworksJsonString = "";
		internal static bool NeedToSendCurrentDirectory = true;

		private static System.Func<String, String> _StrobeClient = null;
		internal static System.Threading.Thread m_NotificationThread = null;
		internal static bool m_NotificationThreadRun = true;
		internal static System.Threading.Thread m_NotificationHealthThread = null;
		internal static Version _OSVersion = null;
		internal static Version _OSVersionMinMLD = null;
		internal static bool _OSVersionMeetsMinMLDRequirement = false;
		internal static bool m_IsAdmin = false;
		/// <summary>
		/// DEBUG_OUT writes only while this is exactly 1; it defaults to 1 so messages logged
		/// before the registry read in Initialize still appear.
		/// </summary>
		internal static UInt64 _EnableFileLogging = 1;
		// True if APSx64.exe is running as a SYSTEM (low-privilege subservice) instead as the ETS Service (IntelConnectService)
		internal static bool IsNSSubService = false;
		internal static bool IsNSSubService_checked = false;

		internal static IIntelConnectNotifyClient m_NotificationClient = null;
		internal static WlanClient _wlanClient = null;   //wifi client needed to read new sys data cache

		/// <summary>
		/// Set when the type initializes and refreshed only by the pipe probe in IsServiceRunning,
		/// so the 10-second cache window can count from type initialization.
		/// </summary>
		private static DateTime lastSvcPoll = DateTime.Now;   // last time we called PIPE_HELPER.SendUINoDelay, determining svc running or not

		/// <summary>
		/// Computed once per process; DEBUG_OUT prepends it unless a message already starts with
		/// it.
		/// </summary>
		internal static String DbgHdr = "[I-APS/" + Process.GetCurrentProcess().ProcessName + "]";
		// debug stuff can be found in DEBUG.cs
		// Logging  stuff can be found in LocationPrivacyHelper.cs


		//**********************************************************************
		// FirstCall
		//
		// - needs to be called (once) *before* DebugMessage sends message to client
		//**********************************************************************
		public static bool Initialize(String art, String art2, System.Func<String, String> ClientStrobe)
		{
			// record our SharedLogger for shared WWAN library
			IntelConnectPrivacy.LocationPrivacyHelper._Logger = new SharedLogger();
			
			PIPE_HELPER.SetUsePipeNameFromProductMode();

			WWAN_Channel_Group.CreateWWANChannelGroups();

			// create _wlanClient here
			try
			{
				// The client survives Dispose, so a repeated Initialize reuses it; if construction
				// throws, the failure is only logged and _wlanClient stays null.
				if (_wlanClient == null)
				{
					_wlanClient = new WlanClient();

					DEBUG.DEBUG_OUT(200, String.Format("MAIN.Initialize - created _wlanClient {0}\n", _wlanClient));
				}
			}
			catch (System.Exception e)
			{
				DEBUG.DEBUG_OUT(200, "MAIN.Initialize - EXCEPTION creating _wlanClient -- " + e.Message + "\n");
			}


			m_IsAdmin = MAIN.IsUserAdministrator();

			DEBUG.DEBUG_OUT(200, String.Format("MAIN.Initialize - IsUserAdministrator = {0}\n", m_IsAdmin));

			// OS VERSION
			// ----------
			try
			{
				// If the registry string cannot be parsed, the exception is logged and _OSVersion
				// keeps its previous value, null on first call.
				_OSVersion = new Version(REGISTRY.GetOSVersionString());

				DEBUG.DEBUG_OUT(200, "MAIN.Initialize - OS Version " + _OSVersion.ToString() + "\n");
			}
			catch (Exception e)
			{
				DEBUG.DEBUG_OUT(200, "MAIN.Initialize - EXCEPTION " + e.Message + " - getting/parsing OS Version\n");
			}

			try
			{
				_OSVersionMinMLD = new Version("10.0.26002.1000");

				// Version compares field by field, e.g. 10.0.22631.4000 < 10.0.26002.1000 because
				// 22631 < 26002, so the flag stays false.
				if (_OSVersion != null && _OSVersion >= _OSVersionMinMLD)
				{
					_OSVersionMeetsMinMLDRequirement = true;

					DEBUG.DEBUG_OUT(200, "MAIN.Initialize - OS Version " + _OSVersion.ToString() + " >= _OSVersionMinMLD " + _OSVersionMinMLD.ToString() + " [_OSVersionMeetsMinMLDRequirement = true]\n");
				}
				else
				{
					DEBUG.DEBUG_OUT(200, "MAIN.Initialize - OS Version " + _OSVersion.ToString() + " < _OSVersionMinMLD " + _OSVersionMinMLD.ToString() + " [no MLD support]\n");
				}

			}
			catch (Exception e)
			{
				DEBUG.DEBUG_OUT(200, "MAIN.Initialize - EXCEPTION " + e.Message + " - creating _OSVersionMinMLD\n");
			}

			REGISTRY.GetRegistryKAPSDWORD("EnableFileLogging", ref _EnableFileLogging);

			_StrobeClient = ClientStrobe;
			// A null token keeps the current one.
			if (art != null)
			{
				_Tok = art;
			}

			ServiceRunning = PIPE_HELPER.SendUINoDelay(0, "", true, false);   //disable checking repository in SendUINoDelay because we depend on IET path but we don't have those yet.

			REGISTRY.GetRegistryNumWifiAdapters(ref NumWifiAdapters);

			if (ServiceRunning)
			{
				// The second token replaces the first only when the pipe probe reached the
				// service.
				if (art2 != null)
				{
					_Tok = art2;
				}

				// If sending the directory fails, NeedToSendCurrentDirectory stays true so it can
				// be sent later.
				if (PIPE_HELPER.SendClientDirectory(Directory.GetCurrentDirectory()))
				{
					NeedToSendCurrentDirectory = false;
				}
			}

			return ServiceRunning;
		}

		/// <summary>
		/// Returns null both when no callback is set and when the callback throws; callback
		/// exceptions never reach the caller.
		/// </summary>
		internal static String CallStrobeClient(String x)
		{
			try
			{
				if (_StrobeClient != null)
				{
					return _StrobeClient.Invoke(x);
				}
			}
			catch (Exception e)
			{
				DEBUG.DEBUG_OUT(101, "CallStrobeClient - EXCEPTION " + e.Message + "\n");
			}
			return null;
		}

		/// <summary>
		/// After this, CallStrobeClient always returns null until Initialize sets a new callback.
		/// </summary>
		internal static void DisconnectStrobe()
		{
			_StrobeClient = null;
		}

		internal static void UpdateArt(String art)
		{
			// Null is ignored, leaving the current token.
			if (art != null)
			{
				_Tok = art;
			}
		}


		//**********************************************************************
		// Dispose
		//
		//**********************************************************************
		public static void Dispose()
		{
			DEBUG.DEBUG_OUT(101, "MAIN-Dispose() - killing notification thread\n");

			// The notification thread is stopped, with a 1-second join, before its pipes are
			// disposed.
			KillNotificationThread(true);

			PIPE_HELPER.DisposeAllPipes();
			IntelConnectPrivacy.LocationPrivacyHelper._Logger = null;

			// Leave Wifi client open because we re-instantiate this class a lot which means the driver gets spammed
		}

		internal static String Art()
		{
			return _Tok;
		}

		[SecurityPermission(SecurityAction.Demand, ControlThread = true)]
		internal static void KillNotificationThread(bool force)
		{
			// signal it to terminate if it detects EXCEPTION while waiting for read or write pipe  to complete
			m_NotificationThreadRun = false;

			// return immediately if thread has already been killed
			if (m_NotificationThread != null)
			{
				if (!m_NotificationThread.IsAlive)
				{
					DEBUG.DEBUG_OUT(101, "KillNotificationThread - !m_NotificationThread.IsAlive, aborting...[FORCE m_NotificationThread = null]\n");
					// Dropping a dead thread lets StartNotificationThread create a fresh one.
					m_NotificationThread = null;
					return;
				}

				DEBUG.DEBUG_OUT(101, String.Format("KillNotificationThread - calling m_NotificationThread.Interrupt [force = {0}][IsAlive = {1}]\n", force, m_NotificationThread.IsAlive));
				m_NotificationThread.Interrupt();

				if (force == true)
				{
					DEBUG.DEBUG_OUT(101, "KillNotificationThread - KillNotificationHealthThread\n");
					// The health thread goes first; its loop calls StartNotificationThread, which
					// would set m_NotificationThreadRun back to true.
					KillNotificationHealthThread();

					try
					{
						DEBUG.DEBUG_OUT(101, "KillNotificationThread - m_NotificationThread.Join\n");
						// must explicitly join the thread to ensure this thread is complete AFTER m_NotificationThread completion
						// Added timeout ensures no thread freeze
						if (!m_NotificationThread.Join(1000))
						{
							DEBUG.DEBUG_OUT(101, "KillNotificationThread - closing the notification pipe\n");
							// Thread.Abort is gone; closing the pipe ends the read the thread
							// blocks in, and m_NotificationThreadRun (now false) ends its loop.
							PIPE_HELPER.DisposeAllPipes();
						}
					}
					catch (Exception e1)
					{
						DEBUG.DEBUG_OUT(101, "KillNotificationThread - EXCEPTION " + e1.Message + "\n");
					}

					// Cleared even when Join threw.
					m_NotificationThread = null;

					DEBUG.DEBUG_OUT(101, "KillNotificationThread - EXIT\n");
				}
			}
		}

		[SecurityPermission(SecurityAction.Demand, ControlThread = true)]
		static internal void KillNotificationHealthThread()
		{
			try
			{
				if (m_NotificationHealthThread != null)
				{
					DEBUG.DEBUG_OUT(101, "KillNotificationHealthThread - m_NotificationHealthThread.Interrupt\n");
					// Interrupt breaks the health thread out of its blocking Join or Sleep, and
					// m_NotificationThreadRun (false) ends its loop.
					m_NotificationHealthThread.Interrupt();

					m_NotificationHealthThread = null;
				}
			}
			catch (Exception e)
			{
				DEBUG.DEBUG_OUT(101, "KillNotificationHealthThread - EXCEPTION " + e.Message + "\n");
			}
			DEBUG.DEBUG_OUT(101, "KillNotificationHealthThread - EXIT\n");
		}

		/// <summary>
		/// Does nothing to a live notification thread; a health thread is only started together
		/// with a newly created notification thread.
		/// </summary>
		internal static void StartNotificationThread(bool startHealthThread = true)
		{
			bool ok = false;
			// start the notification thread if it hasn't already been started
			try
			{
				if (m_NotificationThread != null)
				{
					if (!MAIN.m_NotificationThread.IsAlive)
					{
						DEBUG.DEBUG_OUT(101, "StartNotificationThread - !m_NotificationThread.IsAlive - killing old thread\n");
						KillNotificationThread(true);
					}
					else
					{
						DEBUG.DEBUG_OUT(101, "StartNotificationThread - m_NotificationThread.IsAlive - leaving old thread\n");
					}
				}

				// Must be reset after a previous kill set it false, or the new thread's loop would
				// exit at once.
				m_NotificationThreadRun = true;

				if (m_NotificationThread == null)
				{
					m_NotificationThread = new Thread(new ThreadStart(NotificationThreadFunc));
					m_NotificationThread.Start();

					if (startHealthThread)
					{
						// start the notification_health health check thread if:
						// 1) the notification thread started successfully and
						// 2) we've been requested to start it
						// - in case it's already started from a previous call, kill it first
						KillNotificationHealthThread();

						m_NotificationHealthThread = new Thread(new ThreadStart(NotificationThread_HealthChecker_ThreadFunc));
						// Background, so it never keeps the process alive; the notification thread
						// keeps the default foreground setting.
						m_NotificationHealthThread.IsBackground = true;
						m_NotificationHealthThread.Start();
					}
				}

				ok = true;
			}
			catch (Exception e)
			{
				ok = false;
				DEBUG.DEBUG_OUT(101, "StartNotificationThread - EXCEPTION " + e.Message + "\n");
			}

			if (!ok)
			{
				// didn't work - kill old thread if present
				DEBUG.DEBUG_OUT(101, "StartNotificationThread - FAILURE, killing old thread if present\n");
				// On any failure both threads are torn down, leaving m_NotificationThread null.
				KillNotificationThread(true);
			}
		}


		//**********************************************************************
		// ETS in service or not
		//**********************************************************************
		public static bool IsServiceRunning(Boolean CheckPipe = false)
		{
			DateTime dtNow = DateTime.Now;

			if (ServiceRunning == true)
			{
				// if the service is actually running, then it will continue to be
				// running - only need to re-check the service every 10 seconds or so
				Int64 deltaTicks = dtNow.Ticks - lastSvcPoll.Ticks;

				// Ticks are 100 ns units, so 100,000,000 ticks is 10 seconds.
				TimeSpan delta = new TimeSpan(deltaTicks);

				if (delta.TotalSeconds < 10)
				{
					return true;
				}
			}

			DEBUG.DEBUG_OUT(200, String.Format("IsServiceRunning - CheckPipe={0}\n", CheckPipe));

			if (!IsNSSubService_checked)
			{
				DEBUG.DEBUG_OUT(200, "IsServiceRunning[!IsNSSubService_checked] - CheckPipe=true\n");
				CheckPipe = true;   // always check pipe if we haven't yet determined name of IO service
			}

			if (CheckPipe == true)
			{
				DEBUG.DEBUG_OUT(102, DbgHdr + "IsServiceRunning: calling SendUINoDelay\n");
				// Unlike Initialize, this probe passes true for the repository check; only this
				// branch refreshes lastSvcPoll.
				ServiceRunning = PIPE_HELPER.SendUINoDelay(0, "", true, true);
				DEBUG.DEBUG_OUT(102, DbgHdr + String.Format("IsServiceRunning: returned from SendUINoDelay [ServiceRunning={0}]\n", ServiceRunning));

				lastSvcPoll = dtNow;
				return ServiceRunning;
			}

			// Reports running only when the named process exists and the named service reports
			// Running; any exception yields false.
			if (IsNSSubService)
			{
				/* IsServiceRunning will return main Service if running, but will return subservice if running but main service is not */
				Process[] processArray = null;
				try
				{
					processArray = Process.GetProcessesByName("IntelConnect");
					if (processArray.Length > 0)
					{
						// IntelConnect process exists, so check whether the subservice is running
						DEBUG.DEBUG_OUT(102, DbgHdr + "IsServiceRunning:[IsNSSubService] GetProcessesByName(IntelConnect) FOUND: (" + processArray[0].ProcessName + ")\n");

						try
						{
							DEBUG.DEBUG_OUT(102, DbgHdr + "IsServiceRunning:[IsNSSubService] new ServiceController(Intel Connectivity Network Service)\n");
							ServiceController sc1 = new ServiceController("Intel Connectivity Network Service");

							if (sc1 != null)
							{
								bool serviceRunning = (sc1.Status == ServiceControllerStatus.Running);
								DEBUG.DEBUG_OUT(102, String.Format("{0}IsServiceRunning:[IsNSSubService] returning {1} ... sc1.Status [{2}] == [{3}] ServiceControllerStatus.Running ?\n", DbgHdr, serviceRunning, sc1.Status.ToString(), ServiceControllerStatus.Running.ToString()));

								sc1.Dispose();
								return serviceRunning;
							}
						}
						catch (Exception e)
						{
							DEBUG.DEBUG_OUT(102, DbgHdr + "IsServiceRunning:[IsNSSubService][ServiceController] EXCEPTION " + e.Message + "\n");
						}

						// Reached when ServiceController construction or the status query throws.
						return false;
					}
					else
					{
						// IntelConnect isn't running, so return FALSE
						DEBUG.DEBUG_OUT(102, DbgHdr + "IsServiceRunning:[IsNSSubService] GetProcessesByName(IntelConnect) Failed to find process\n");
						return false;
					}
				}
				catch (Exception e)
				{
					DEBUG.DEBUG_OUT(102, DbgHdr + "IsServiceRunning:[IsNSSubService][GetProcessesByName] EXCEPTION " + e.Message + "\n");
				}
				finally
				{
					// Runs on every path, including the early returns, so every Process handle is
					// disposed.
					if (processArray != null)
					{
						foreach (Process p in processArray)
						{
							p.Dispose();
						}
					}
				}

				return false;
			}

			// if we make it this far it means:
			// 1) we *didn't* launch from the service, so we need to check if the service is running
			try
			{
				DEBUG.DEBUG_OUT(102, DbgHdr + "IsServiceRunning: new ServiceController(IntelConnectService)\n");
				// Status throws InvalidOperationException for a service that is not installed; the
				// catch below turns that into false.
				ServiceController sc1 = new ServiceController("IntelConnectService");

				if (sc1 != null)
				{
					bool serviceRunning = (sc1.Status == ServiceControllerStatus.Running);
					DEBUG.DEBUG_OUT(102, String.Format("{0}IsServiceRunning: returning {1} ... sc1.Status [{2}] == [{3}] ServiceControllerStatus.Running ?\n", DbgHdr, serviceRunning, sc1.Status.ToString(), ServiceControllerStatus.Running.ToString()));

					sc1.Dispose();
					return serviceRunning;
				}
			}
			catch (Exception e)
			{
				DEBUG.DEBUG_OUT(102, DbgHdr + "IsServiceRunning: EXCEPTION " + e.Message + "\n");
			}

			return false;
		}

		public static bool IsACMReady()
		{
			UInt64 _IsACMReady = 0;
			REGISTRY.GetRegistryIsACMReady(ref _IsACMReady);

			// Any nonzero value counts as ready; the local starts at 0, so not ready unless the
			// read stores a nonzero value.
			return (_IsACMReady == 0) ? false : true;
		}

		public static bool IsAPSReady()
		{
			UInt64 _IsAPSReaady = 0;
			REGISTRY.GetRegistryIsAPSReady(ref _IsAPSReaady);

			return (_IsAPSReaady == 0) ? false : true;
		}

		/// <summary>
		/// These getters refresh the matching static field from the registry and return it, so the
		/// field also holds the last value read for other code.
		/// </summary>
		public static String SystemGuid()
		{
			REGISTRY.GetRegistrySystemGuid(ref SystemGuidString);

			return SystemGuidString;
		}

		public static String UFIVersion()
		{
			REGISTRY.GetRegistryUFIVersion(ref UFIVersionString);

			return UFIVersionString;
		}

		public static String APSVersion()
		{
			REGISTRY.GetRegistryAPSVersion(ref APSVersionString);

			return APSVersionString;
		}

		public static String IWSDKVersionString()
		{
			REGISTRY.GetRegistryIWSDKVersionString(ref _IWSDKVersionString);

			return _IWSDKVersionString;
		}

		public static String PIEAPIStatus()
		{
			REGISTRY.GetRegistryPIEAPIStatusString(ref PIEAPIStatusString);

			return PIEAPIStatusString;
		}

		public static String DBSPrimaryAdapterGuid()
		{
			REGISTRY.GetRegistryDBSPrimaryAdapterGuid(ref DBSPrimaryAdapterGuidString);
			return DBSPrimaryAdapterGuidString;
		}

		public static String ProfiledNetworksJson()
		{
			REGISTRY.GetProfiledNetworksJson(ref ProfileNetworksJsonString);
			return ProfileNetworksJsonString;
		}

		public static UInt64 GetBootCounter()
		{
			REGISTRY.GetRegistryBootCounter(ref BootCounter);

			return BootCounter;
		}

		public static UInt64 GetPIEAPIVersion()
		{
			REGISTRY.GetRegistryPIEAPIVersion(ref PIEAPIVersionNumber);

			return PIEAPIVersionNumber;
		}

		public static UInt64 GetUsingDriverScoring()
		{
			// Unlike its neighbours, this getter resets the field first, so it never starts from a
			// previous call's value.
			UsingDriverScoring = 0;
			REGISTRY.GetRegistryUsingDriverScoring(ref UsingDriverScoring);

			return UsingDriverScoring;
		}

		public static UInt64 GetPIEAPIVersionMINIMUM()
		{
			REGISTRY.GetRegistryPIEAPIVersionMINIMUM(ref PIEAPIVersionNumberMIN);

			return PIEAPIVersionNumberMIN;
		}

		public static UInt64 GetNumWifiAdapters()
		{
			REGISTRY.GetRegistryNumWifiAdapters(ref NumWifiAdapters);

			return NumWifiAdapters;
		}

		/// <summary>
		/// All four max-score getters share MaxScoreDefault; each call overwrites what the others
		/// returned.
		/// </summary>
		public static UInt64 APScoreMaxDefault()
		{
			REGISTRY.GetRegistryAPScoreMaxDefault(ref MaxScoreDefault);

			return MaxScoreDefault;
		}
		public static UInt64 APScoreMaxDefault_AC()
		{
			REGISTRY.GetRegistryAPScoreMaxDefault_AC(ref MaxScoreDefault);

			return MaxScoreDefault;
		}

		public static UInt64 APScoreMaxDefault_Mid_AC()
		{
			REGISTRY.GetRegistryAPScoreMaxDefault_Mid_AC(ref MaxScoreDefault);

			return MaxScoreDefault;
		}

		public static UInt64 APScoreMaxDefault_Low_AC()
		{
			REGISTRY.GetRegistryAPScoreMaxDefault_Low_AC(ref MaxScoreDefault);

			return MaxScoreDefault;
		}

		public static bool IsUserAdministrator()
		{
			// Defaults to true, so any exception reports the user as an administrator.
			bool isAdmin = true;
			try
			{
				WindowsIdentity user = WindowsIdentity.GetCurrent();
				WindowsPrincipal principal = new WindowsPrincipal(user);
				isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch (UnauthorizedAccessException)
			{
				DEBUG.DEBUG_OUT(102, DbgHdr + "MAIN.IsUserAdministrator: EXCEPTION, leaving isAdmin = true\n");
			}
			catch (Exception)
			{
				DEBUG.DEBUG_OUT(102, DbgHdr + "MAIN.IsUserAdministrator: EXCEPTION, leaving isAdmin = true\n");
			}
			return isAdmin;
		}


		/// <summary>
		/// Returns false when the sleep is interrupted (ThreadInterruptedException) or ms is
		/// negative and not -1.
		/// </summary>
		public static bool Sleep(int ms)
		{
			try
			{
				Thread.Sleep(ms);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		// converts a string into \uXXXX escapes and then JSON-serializes the result
		// (with the surrounding quotes removed)
		internal static String ToUnicodeStringEx(String str)
		{
			String unicode_string = ToUnicodeString(str);

			DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(String));
			MemoryStream stream = new MemoryStream();
			serializer.WriteObject(stream, unicode_string);

			stream.Position = 0;
			StreamReader sr = new StreamReader(stream);
			String serialized_unicode_string = sr.ReadToEnd();

			// Closing the reader also closes the MemoryStream.
			sr.Close();

			return serialized_unicode_string.Trim().Trim(new char[] { '\"' });
		}

		// converts every character of a string into a \uXXXX escape sequence
		internal static String ToUnicodeString(String str)
		{
			StringBuilder unicode_string = new StringBuilder();

			foreach (char c in str)
			{
				unicode_string.Append("\\u" + ((int)c).ToString("X4"));
			}

			return unicode_string.ToString();
		}

		internal static String FromUnicodeString(String unicode_escaped)
		{
			String str = unicode_escaped;

			Regex regex = new Regex(@"\\[uU]([0-9A-Fa-f]{4})");

			// Substring(2) drops the backslash and u; four hex digits always fit in a char.
			str = regex.Replace(str, match => ((char)int.Parse(match.Value.Substring(2), System.Globalization.NumberStyles.HexNumber)).ToString());

			// Removes every remaining backslash, including literal ones, so a\b becomes ab.
			str = str.Replace("\\", "");

			return str;
		}

		internal static String CandidateToJson(Candidate candidate)
		{
			// Values are inserted without escaping, so each must already be JSON-safe; every
			// value, numeric or not, becomes a JSON string, and a null member becomes "".
			String json = "{" +
						  "\"ssid\":\"" + candidate.ssid + "\"" +
						  ", \"bssid\":\"" + candidate.bssid + "\"" +
						  ", \"channel\":\"" + candidate.channel + "\"" +
						  ", \"band\":\"" + candidate.band + "\"" +
						  ", \"auto\":\"" + candidate.auto + "\"" +
						  ", \"cat\":\"" + candidate.cat + "\"" +
						  ", \"class\":\"" + candidate.classStr + "\"" +
						  ", \"channelwidths\":\"" + candidate.channelwidths + "\"" +
						  ", \"load\":\"" + candidate.load + "\"" +
						  ", \"lq\":\"" + candidate.lq + "\"" +
						  ", \"security\":\"" + candidate.security + "\"" +
						  ", \"score\":\"" + candidate.score + "\"" +
						  ", \"mumimo\":\"" + candidate.mumimo + "\"" +
						  ", \"scanned\":\"" + candidate.scanned + "\"" +
						  ", \"corporate\":\"" + candidate.corporate + "\"" +
						  ", \"coint\":\"" + candidate.coint + "\"" +
						  ", \"ano\":\"" + candidate.ano + "\"" +
						  ", \"hasinternet\":\"" + candidate.hasinternet + "\"" +
						  ", \"mldstatus\":\"" + candidate.mldstatus + "\"" +
						  ", \"mldbssid\":\"" + candidate.mldbssid + "\"" +
						  "}";
			return json;
		}

		/// <summary>
		/// limit -1 means all; limit 0 or an empty list gives "[]"; a null list throws.
		/// </summary>
		internal static String CandidatesToJson(List<Candidate> candidates, int limit = -1)
		{
			String json = "[";
			int numCandidates = 0;

			bool comma = false;
			foreach (Candidate candidate in candidates)
			{
				if (limit >= 0 && numCandidates >= limit)   // -1 means "all"
				{
					break;
				}

				if (comma)
				{
					json += ", ";
				}

				json += CandidateToJson(candidate);
				comma = true;
				numCandidates++;

				// limit on # of candidates
				if (numCandidates > 10000)
				{
					break;
				}
			}

			json += "]";

			return json;
		}

		// function used in the thread that waits on the notification pipe
		private static void NotificationThreadFunc()
		{
			DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThreadFunc: ENTRY\n");

			try
			{
				// Exceptions from the pipe wait, including ThreadInterruptedException from
				// Interrupt, are caught and the loop rechecks the flag; only the flag
				// ends it.
				while (m_NotificationThreadRun == true)
				{
					if (m_NotificationClient != null && m_NotificationThreadRun == true)
					{
						try
						{
							PIPE_HELPER.HangOnNotificationPipe(-1, "");
						}
						catch (Exception e)
						{
							DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThreadFunc: EXCEPTION - " + e.Message + ", m_NotificationThreadRun=" + m_NotificationThreadRun + "\n");
						}
					}

					// sleep for 1 second to limit flooding of debug log
					if (m_NotificationThreadRun == true)
					{
						try
						{
							// With no client set, the loop just polls once per second.
							Thread.Sleep(1000);
						}
						catch (Exception e)
						{
							DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThreadFunc: Sleep EXCEPTION - " + e.Message + "\n");
						}
					}
				}
			}
			catch (Exception e)
			{
				DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThreadFunc: Outer EXCEPTION - " + e.Message + "\n");
			}

			DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThreadFunc: EXITING\n");
		}

		// function used in the thread that restarts and monitors the notification thread
		private static void NotificationThread_HealthChecker_ThreadFunc()
		{
			DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThread_HealthChecker_ThreadFunc: ENTRY\n");

			try
			{
				while (m_NotificationThreadRun == true)
				{
					// only if needed, restart the notification thread
					if (m_NotificationClient != null && m_NotificationThreadRun == true)
					{
						// Passes false so this thread never spawns another health thread.
						StartNotificationThread(false);
					}

					// monitor the notification thread
					if (m_NotificationThreadRun == true)
					{
						if (m_NotificationThread != null)
						{
							// .Join will block, waiting until the thread either exits or has an exception
							bool joinException = false;
							try
							{
								DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThread_HealthChecker_ThreadFunc:[after StartNotificationThread] m_NotificationThread.Join\n");
								// No timeout; the wait ends when the notification thread exits or
								// when KillNotificationHealthThread interrupts this thread.
								m_NotificationThread.Join();
								DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThread_HealthChecker_ThreadFunc:[Notification thread terminated?] returned from m_NotificationThread.Join\n");
							}
							catch (Exception e)
							{
								joinException = true;
								DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThread_HealthChecker_ThreadFunc: m_NotificationThread.Join EXCEPTION - " + e.Message + String.Format(" [m_NotificationThreadRun={0}]\n", m_NotificationThreadRun));
							}

							DEBUG.DEBUG_OUT(102, DbgHdr + String.Format("NotificationThread_HealthChecker_ThreadFunc:[after join][m_NotificationThreadRun={0}][joinException={1}]\n", m_NotificationThreadRun, joinException));

							// if .Join ends w/ an exception, we sleep to prevent flood of messages in debug log
							if (joinException == true && m_NotificationThreadRun == true)
							{
								try
								{
									DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThread_HealthChecker_ThreadFunc:[after jointException] sleeping\n");
									Thread.Sleep(2000);
								}
								catch (Exception e)
								{
									DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThread_HealthChecker_ThreadFunc: Sleep EXCEPTION - " + e.Message + "\n");
								}
							}
						}
						else
						{
							// m_NotificationThread == null - sleep before retrying
							try
							{
								DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThread_HealthChecker_ThreadFunc:[after StartNotificationThread] sleeping\n");
								// A null thread means nothing to wait on, so retry every 5
								// seconds.
								Thread.Sleep(5000);
							}
							catch (Exception e)
							{
								DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThread_HealthChecker_ThreadFunc: Sleep EXCEPTION - " + e.Message + "\n");
							}
						}
					}
				}

			}
			catch (Exception e)
			{
				DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThread_HealthChecker_ThreadFunc: Outer EXCEPTION - " + e.Message + "\n");
			}

			DEBUG.DEBUG_OUT(102, DbgHdr + "NotificationThread_HealthChecker_ThreadFunc: EXITING\n");
		}

		internal static String GetForegroundWindowTitle()
		{
			// GetWindowText counts the terminating null, so titles longer than 127 characters are
			// truncated; no window, an empty title or a failure all return "".
			const Int32 nChars = 128;
			StringBuilder title = new StringBuilder(nChars);
			IntPtr handle = NativeMethods.GetForegroundWindow();

			if (NativeMethods.GetWindowText(handle, title, nChars) > 0)
			{
				return title.ToString();
			}

			return "";
		}
	};
}
