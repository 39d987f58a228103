// Example for part 002: builds the search tables of a catalogue with NewDbSupporter, which shows
// the progress dialog, and prints each language's table.
// usage: SearchTableExample.exe <catalogue.dxb> <search table profile.xml>
using System;
using System.IO;
using NewDatabaseSupport;
using SearchTableWorks;
using SearchTableWorksEnums;
using Structure;

namespace SearchTableExample
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // Exactly two arguments are required; 2 marks wrong usage and 1 a failed build.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SearchTableExample.exe <catalogue.dxb> <search table profile.xml>");
                return 2;
            }
            // The profile bytes are read once and used twice: to build the tables and to list the
            // languages printed below.
            var profileBytes = System.IO.File.ReadAllBytes(args[1]);
            if (!new NewDbSupporter(args[0], string.Empty, profileBytes).CheckAndBuildSearchTable(false, false))
            {
                Console.Error.WriteLine("The search tables could not be built.");
                return 1;
            }

            // The catalogue is opened again only after the build has returned true.
            var dba = new DBA(args[0]);
            dba.OpenDBConnection();
            foreach (var languageId in SearchTableProfile.FromBytes(profileBytes).Languages)
            {
                // The zip path is only printed, made from the catalogue's folder and the language
                // id; nothing here checks that the file exists.
                Console.WriteLine($"== {SearchTableManager.TableName(SearchTableType.Default, languageId)}, zip: " +
                                  Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), $"SearchTable({languageId}).zip"));
                // Only tables of SearchTableType.Default are printed, one per language of the
                // profile.
                DataTableHelper.PrintTable(dba.ExecuteQuery($"SELECT * FROM \"{SearchTableManager.TableName(SearchTableType.Default, languageId)}\""));
            }
            dba.CloseDBConnection();
            return 0;
        }
    }
}
