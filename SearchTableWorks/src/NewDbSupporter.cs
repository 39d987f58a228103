using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;

using SearchTableWorks;
using SearchTableWorksEnums;

namespace NewDatabaseSupport
{
    /// <summary>
    /// Makes sure a catalogue has the search tables of its profile: builds the missing ones through
    /// BuildSearchTableScreen and writes each language's table beside the catalogue as
    /// SearchTable(&lt;langId&gt;).zip, which holds SearchTable(&lt;langId&gt;).xml (a DataTable with its schema).
    /// </summary>
    public class NewDbSupporter
    {
        private readonly string _dbPath;
        private readonly string _password;
        private readonly SearchTableProfile _profile;

        public NewDbSupporter(string dbPath, string password, byte[] profile)
        {
            _dbPath = dbPath;
            _password = password;
            _profile = SearchTableProfile.FromBytes(profile);
        }

        /// <summary>
        /// Shows the build dialog when a profile language lacks its table, or always with
        /// alwaysRefill. Returns whether every profile language has its table; false when the user
        /// aborts the build.
        /// </summary>
        public bool CheckAndBuildSearchTable(bool overrideExisting, bool alwaysRefill)
        {
            var built = alwaysRefill || Missing().Any();
            if (built)
            {
                using (var screen = new BuildSearchTableScreen(_profile, _dbPath, _password) { OverrideExisting = overrideExisting, AlwaysRefill = alwaysRefill })
                {
                    if (screen.ShowDialog() != DialogResult.OK)
                        return false;
                }
            }

            if (Missing().Any())
                return false;

            var dba = new Structure.DBA(_dbPath);
            dba.OpenDBConnection();
            try
            {
                foreach (var languageId in _profile.Languages)
                {
                    var zipPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_dbPath)), $"SearchTable({languageId}).zip");
                    if (built || !File.Exists(zipPath))
                        WriteZip(dba, languageId, zipPath);
                }
            }
            finally
            {
                dba.CloseDBConnection();
            }
            return true;
        }

        private List<int> Missing()
        {
            var dba = new Structure.DBA(_dbPath);
            dba.OpenDBConnection();
            try
            {
                return _profile.Languages.Where(l => !SearchTableManager.TableExists(dba, SearchTableManager.TableName(SearchTableType.Default, l))).ToList();
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        private static void WriteZip(Structure.DBA dba, int languageId, string zipPath)
        {
            var table = dba.ExecuteQuery($"SELECT * FROM \"{SearchTableManager.TableName(SearchTableType.Default, languageId)}\" ORDER BY ArticleNodeId");
            table.TableName = $"SearchTable({languageId})";
            if (File.Exists(zipPath))
                File.Delete(zipPath);
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            using (var stream = archive.CreateEntry(table.TableName + ".xml").Open())
                table.WriteXml(stream, XmlWriteMode.WriteSchema);
        }
    }
}
