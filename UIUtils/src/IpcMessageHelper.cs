using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace UIUtils
{
    /// <summary>
    /// Lets a window receive messages that other processes send by registered name, and raises
    /// IpcMessageReceived with the name and raw wParam/lParam for each one.
    /// </summary>
    public class IpcMessageHelper
    {
        // Win32 API for registering window messages (works across different processes)
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint RegisterWindowMessage(string lpString);

        private readonly Window _window;
        /// <summary>
        /// Maps each registered message id to its name, so WndProc can turn an incoming id back
        /// into the name passed to subscribers.
        /// </summary>
        private readonly Dictionary<uint, string> _msgMap = new Dictionary<uint, string>();
        /// <summary>
        /// Holds names requested before a window handle exists; a name is listed at most once.
        /// </summary>
        private readonly List<string> _pendingRegistrations = new List<string>();  // Queue messages until the window source is initialized
        private HwndSource _source;
        public bool IsInitialized { get; private set; } = false;

        // Event raised when any registered message is received (no lParam parsing)
        public event Action<string, IntPtr, IntPtr> IpcMessageReceived;

        /// <summary>
        /// Constructor - Immediately subscribes to SourceInitialized event
        /// Window is typically not visible yet at construction time
        /// </summary>
        /// <param name="window">The WPF Window to hook (message loop is on main WPF thread)</param>
        public IpcMessageHelper(Window window)
        {
            // The hook can only attach once SourceInitialized gives the window an HwndSource, so
            // the constructor only subscribes and defers the rest.
            _window = window;
            // Subscribe immediately - this fires early in window lifecycle
            _window.SourceInitialized += OnSourceInitialized;
        }

        /// <summary>
        /// Queue a window message name for registration
        /// Message registration happens when OnSourceInitialized fires (typically after window construction)
        /// Use the IpcMessageReceived event to handle incoming messages in your window
        /// </summary>
        /// <param name="messageName">Name of the window message (e.g., "UI/Stats/Connections/Download")</param>
        public void RegisterMessage(string messageName)
        {
            // Failures are logged and swallowed, so a bad name never throws into the calling
            // window code.
            try
            {
                if (string.IsNullOrEmpty(messageName))
                {
                    StaticLogger.logger.SendError($"IpcMessageHelper - Invalid message name");
                    return;
                }

                StaticLogger.logger.SendVerbose($"IpcMessageHelper - RegisterMessage called for '{messageName}', IsInitialized={IsInitialized}");

                // If already initialized (OnSourceInitialized already fired), register immediately
                if (IsInitialized)
                {
                    StaticLogger.logger.SendInfo($"IpcMessageHelper - Registering '{messageName}' immediately (already initialized)");
                    // After initialization there is a live hook, so the id can be registered and
                    // mapped right away.
                    RegisterMessageInternal(messageName);
                }
                else
                {
                    // Queue for registration when OnSourceInitialized is called
                    if (!_pendingRegistrations.Contains(messageName))
                    {
                        _pendingRegistrations.Add(messageName);
                        StaticLogger.logger.SendInfo($"IpcMessageHelper - Queued '{messageName}' for later registration (pending count: {_pendingRegistrations.Count})");
                    }
                    else
                    {
                        StaticLogger.logger.SendVerbose($"IpcMessageHelper - Message '{messageName}' already queued, skipping duplicate");
                    }
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError($"IpcMessageHelper - Exception in RegisterMessage for '{messageName}': {ex.Message}");
            }
        }

        // Fires before window is visible - hook here
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            try
            {
                // Get the main HwndSource
                _source = PresentationSource.FromVisual(_window) as HwndSource;
                // If the window has no HwndSource yet, this falls back to wrapping its raw handle,
                // but only when the handle is non-zero.
                if (_source == null)
                {
                    // Fallback: Get HWND directly and wrap it
                    var helper = new WindowInteropHelper(_window);
                    if (helper.Handle != IntPtr.Zero)
                    {
                        _source = HwndSource.FromHwnd(helper.Handle);
                    }

                    if (_source == null)
                    {
                        StaticLogger.logger.SendError($"IpcMessageHelper - Failed to get HwndSource");
                        // Without a source, no hook is added and IsInitialized stays false, so
                        // later names keep being queued and are never delivered.
                        return;
                    }
                }

                // Hook the message loop
                _source.AddHook(WndProc);
                // Set before draining the queue, so any RegisterMessage call after this point
                // registers immediately instead of adding to a list that has already been
                // processed.
                IsInitialized = true;

                // Register any pending message registrations
                foreach (var messageName in _pendingRegistrations)
                {
                    RegisterMessageInternal(messageName);
                }
                // Each queued name has now been tried once, and failures were logged inside
                // RegisterMessageInternal, so the queue is emptied.
                _pendingRegistrations.Clear();

                StaticLogger.logger.SendInfo($"IpcMessageHelper - Initialized with {_msgMap.Count} message(s)");
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError($"IpcMessageHelper - Initialization failed: {ex.Message}");
            }
        }

        private void RegisterMessageInternal(string messageName)
        {
            try
            {
                // RegisterWindowMessage works across ALL processes
                var msgId = RegisterWindowMessage(messageName);
                // RegisterWindowMessage returns 0 on failure, so 0 is never stored as an id.
                if (msgId == 0)
                {
                    StaticLogger.logger.SendError($"IpcMessageHelper - Failed to register: {messageName}");
                    return;
                }

                // The same name always maps to the same id, so registering it twice leaves one map
                // entry.
                if (!_msgMap.ContainsKey(msgId))
                {
                    _msgMap.Add(msgId, messageName);
                    StaticLogger.logger.SendInfo($"IpcMessageHelper - Registered '{messageName}' (0x{msgId:X})");
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError($"IpcMessageHelper - Error registering '{messageName}': {ex.Message}");
            }
        }

        // The main WPF message loop - receives ALL windows messages for this window
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WPF passes msg as int, while registered ids are uint in the range 0xC000 to 0xFFFF,
            // so the cast matches the map keys.
            if (_msgMap.TryGetValue((uint)msg, out string name))
            {
                StaticLogger.logger.SendInfo($"IpcMessageHelper - Received '{name}' (0x{msg:X})");

                // Fire event - subscribers handle the specific behavior
                IpcMessageReceived?.Invoke(name, wParam, lParam);
                // Marks the message as consumed so WPF's default processing skips it; the return
                // value is always zero.
                handled = true;
            }

            return IntPtr.Zero;
        }
    }
}
