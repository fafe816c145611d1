using System;
using System.Threading;

namespace UIUtils
{
    /// <summary>
    /// Holds a named mutex for the life of the app, so a second start can tell that one is
    /// already running.
    /// </summary>
    public class SingleInstanceManager
    {
        private readonly string _mutexName;
        private Mutex _mutex = null;
        private bool _ownsMutex = false;

        public SingleInstanceManager(string mutexName)
        {
            _mutexName = mutexName;
        }

        /// <summary>
        /// True when this call created the mutex, false when another instance already holds it.
        /// A mutex that cannot be created at all does not block the start.
        /// </summary>
        public bool TryCreateMutex()
        {
            try
            {
                _mutex = new Mutex(true, _mutexName, out _ownsMutex);
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("SingleInstanceManager - failed to create mutex " + _mutexName + ": " + e.Message);
                return true;
            }
            return _ownsMutex;
        }

        public void ReleaseMutexAndCleanup()
        {
            try
            {
                if (_ownsMutex)
                {
                    _mutex.ReleaseMutex();
                    _ownsMutex = false;
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("SingleInstanceManager - failed to release mutex: " + e.Message);
            }
            _mutex?.Dispose();
            _mutex = null;
        }
    }
}
