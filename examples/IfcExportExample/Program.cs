// Example for part 003: uploads ULD files to the IFC conversion service and unzips the answers.
// usage: IfcExportExample.exe <base uri ending in /> <user> <password> <uld file>...
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Dial.Infrastructure.Logging.Impl;

namespace IfcExportExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Fewer than four arguments means no ULD file was named. Exit code 2 marks wrong
            // usage, 1 a rejected login or failed export, and 0 success.
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: IfcExportExample.exe <base uri ending in /> <user> <password> <uld file>...");
                return 2;
            }
            // Paths are made absolute first, and the .ifc paths checked at the end are derived
            // from these same names.
            var files = args.Skip(3).Select(Path.GetFullPath).ToList();
            var logFile = Path.Combine(Path.GetTempPath(), "IfcExportExample.log");
            var requestor = new Dial.IfcLuminaireExport.HttpIfcRequestor.Implementation.HttpIfcRequestor(
                new SimpleTextLoggerFactory(logFile), new Uri(args[0]));
            requestor.ReportProgress += (sender, e) => Console.WriteLine("upload attempt finished");

            try
            {
                // .Result and Wait block until the calls finish and wrap any failure in an
                // AggregateException, whose inner exception's message is printed below.
                var status = requestor.CheckCredentialsAsync(args[1], args[2]).Result;
                Console.WriteLine($"credentials: {(int)status} {status}");
                if (status != HttpStatusCode.OK)
                    return 1;
                requestor.UploadUldsAndUnzipAsync(files, args[1], args[2], CancellationToken.None).Wait();
            }
            catch (AggregateException e)
            {
                Console.Error.WriteLine($"export failed: {e.InnerException?.Message} (log: {logFile})");
                return 1;
            }
            // Each input is looked up as an .ifc file with the same name beside it and reported by
            // size or as missing.
            foreach (var ifc in files.Select(f => Path.ChangeExtension(f, "ifc")))
                Console.WriteLine($"{ifc}: {(File.Exists(ifc) ? new FileInfo(ifc).Length + " bytes" : "missing")}");
            return 0;
        }
    }
}
