using System;


namespace EvlaVan
{
	class Logger
	{
		private static readonly object padlock = new object();
		private static string fileName = null;
		private static bool fileOpened = false;
		private static Logger instance = null;

		private Logger() { }
		~Logger()
		{
			this.Close();
		}

		public static Logger Instance
		{
			get
			{
				// The lock makes the first access create exactly one instance even when several
				// threads race.
				lock (padlock)
				{
					if (instance == null)
					{
						instance = new Logger();
						// Next(1, 100) excludes 100, so the name runs from KAPS_1.log to
						// KAPS_99.log.
						int x = new Random().Next(1, 100); //distinct name
						String fn = String.Format("KAPS_{0}.log", x);
						instance.SetFilename(fn);
						// 12-hour time with AM/PM, e.g. "[03:07:09.250 PM] Log started."
						instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] Log started.");
					}
					return instance;
				}
			}
		}

		public void SetFilename(String fn)
		{
			if (fileOpened)
			{
				//file needs closed because its a different name, however logging is disabled for now.
				fileOpened = false;
			}
			fileName = fn;
			//no new file is made since don't want to go dir conventions...
			DEBUG.DEBUG_OUT(110, MAIN.DbgHdr + "Logger::SetFilename(): _____LOGGING IS DISABLED_____\n");
		}

		public void Log(String msg)
		{
			DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + msg + "\n");
		}

		public void Close()
		{
			if (fileOpened)
			{
				fileOpened = false;
			}
		}
	}
}
