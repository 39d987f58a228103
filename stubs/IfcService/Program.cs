// Starts the IFC conversion service stand-in (see IfcServer.cs) until Enter is pressed or the
// process is ended.
using System;
using System.Threading;

namespace IfcService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: IfcService.exe <base url ending in /> <user> <password>");
                return 2;
            }
            using (var server = new IfcServer(args[0], args[1], args[2]))
            {
                server.Start();
                Console.WriteLine($"IFC service stand-in listening on {args[0]}");
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
