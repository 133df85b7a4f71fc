// Stand-in instruments for the plugins' jobs: no real device is reached. The program serves one end
// of a pseudo-terminal pair (made by stubs/start-devices.sh with socat) and answers the commands the
// plugin sends, keeping what is set. Usage: Devices <mode> <path> [options]; each mode is a class
// <mode>Device in this folder with a static Run(string[] args).
using System;

namespace Devices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Type mode = (args.Length > 0) ? Type.GetType("Devices." + args[0] + "Device", false, true) : null;
            if (mode == null)
            {
                Console.Error.WriteLine("usage: Devices <mode> <path> [options]");
                return 2;
            }
            mode.GetMethod("Run").Invoke(null, new object[] { args });
            return 0;
        }
    }
}
