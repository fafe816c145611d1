// Starts the stand-in for the local connect service (see ConnectService.cs) and keeps it running
// until Ctrl+C or termination. Pipe name: the first argument, else the KAPS_PIPE_NAME setting,
// else the service's own name "KAPS".
using System;
using System.Threading;

namespace ConnectServiceStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string pipeName = args.Length > 0 ? args[0] : ConnectService.PipeNameFromSetting();
            using (ManualResetEventSlim stop = new ManualResetEventSlim())
            using (ConnectService service = new ConnectService(pipeName))
            {
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
                service.Start();
                Console.Out.WriteLine("connect service stand-in listening on pipe " + pipeName);
                stop.Wait();
            }
            return 0;
        }
    }
}
