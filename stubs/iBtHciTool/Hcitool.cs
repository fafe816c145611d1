// Stand-in for the outside Bluetooth HCI tool (iBtHciTool), whose entry point drives a Bluetooth
// controller through the Windows Bluetooth stack. No device is reached here: the tool only writes
// the arguments it was handed to standard output, one per line, so a caller can see them.
using System;

namespace iBtHciTool
{
    public static class Hcitool
    {
        public static void cshMain(string[] args)
        {
            foreach (string arg in args)
            {
                Console.Out.WriteLine(arg);
            }
        }
    }
}
