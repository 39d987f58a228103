/*
 * Tests that build per-language search tables from a sample catalogue database, plus unit tests of
 * the table tools that need no database. Catalogue creates a fresh catalogue file from
 * SampleCatalogue.sql and runs SQL on it through DBA. It also builds profile bytes naming the
 * wanted languages. The build tests pass these to NewDbSupporter or SearchTableManager and read
 * the resulting tables and zips back with Query and Text. Anything that shows WinForms dialogs
 * goes through OnUiThread, which owns one message-loop thread shared by every test in the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MyProfiler;
using NewDatabaseSupport;
using SearchTableWorks;
using SearchTableWorksEnums;
using Structure;
using Xunit;

namespace Tests
{
    public static class Catalogue
    {
        /// <summary>
        /// Control created on the message-loop thread; BeginInvoke on it marshals work onto that
        /// thread. It is null until the first call, then reused for the whole run.
        /// </summary>
        private static Control _uiThread;

        /// <summary>
        /// Runs what touches WinForms on the one thread of the test run that does. Under Mono only
        /// the first thread that shows a form gets the messages that other threads post to a form,
        /// such as a background worker's progress. The test fails after two minutes instead of
        /// waiting for ever.
        /// </summary>
        public static void OnUiThread(Action action)
        {
            // ProfilePath is a static readonly string, so it serves as a shared lock object.
            // Without the lock, two tests starting at once could each create their own loop
            // thread.
            lock (ProfilePath)
            {
                if (_uiThread == null)
                {
                    // Set once _uiThread exists with a handle, so the caller never reaches
                    // BeginInvoke with a null control or one without a handle.
                    var ready = new ManualResetEventSlim();
                    var thread = new Thread(() =>
                    {
                        // GDI+ opens and closes the display when it starts; Xvfb may reset a
                        // connection opened right after that, so WinForms connects a moment later.
                        new System.Drawing.Bitmap(1, 1).Dispose();
                        Thread.Sleep(500);
                        _uiThread = new Control();
                        // Creates the handle on this thread, which binds every later invoke to
                        // this thread's loop.
                        _uiThread.CreateControl();
                        ready.Set();
                        // Application.Run without a form pumps messages until the process ends;
                        // IsBackground keeps this loop from holding the test process open.
                        Application.Run();
                    }) { IsBackground = true };
                    // WinForms dialogs require a single-threaded apartment.
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    ready.Wait();
                }
            }
            // An exception thrown inside the action is caught on the loop thread and stored here,
            // so it is reported to the calling test rather than lost on the loop thread.
            Exception error = null;
            var done = _uiThread.BeginInvoke((Action)(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
            }));
            // WaitOne returns false on timeout, which fails the assertion with this message; the
            // action may still be running on the loop thread when that happens.
            Assert.True(done.AsyncWaitHandle.WaitOne(TimeSpan.FromMinutes(2)), "The dialog did not close.");
            // Rethrows the stored exception on the test thread with its original stack trace, so a
            // failed assertion inside the action reports as that failure.
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Profile XML read from beside the test binary; also used as the lock object in
        /// OnUiThread.
        /// </summary>
        public static readonly string ProfilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SearchTableProfile.xml");

        /// <summary>Makes the sample catalogue in a new folder and runs the extra SQL on it.</summary>
        public static string Make(string extraSql = null)
        {
            var path = Path.Combine(PhotometryData.TempFolder(), "Catalogue.dxb");
            // Writes a zero-length file so the database starts from nothing, even if a file of
            // that name already exists.
            System.IO.File.WriteAllBytes(path, new byte[0]);
            Run(path, System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleCatalogue.sql")));
            // Extra SQL runs after the sample, so tests can update or delete sample rows.
            if (extraSql != null)
                Run(path, extraSql);
            return path;
        }

        /// <summary>
        /// Uses one connection per call; callers pass several statements in one string, separated
        /// by semicolons.
        /// </summary>
        public static void Run(string path, string sql)
        {
            var dba = new DBA(path);
            dba.OpenDBConnection();
            dba.ExecuteNonQuery(sql);
            dba.CloseDBConnection();
        }

        /// <summary>
        /// The finally block closes the connection even when the query throws; the DataTable is
        /// returned before the connection closes.
        /// </summary>
        public static DataTable Query(string path, string sql)
        {
            var dba = new DBA(path);
            dba.OpenDBConnection();
            try { return dba.ExecuteQuery(sql); }
            finally { dba.CloseDBConnection(); }
        }

        /// <summary>
        /// Returns null when no row matches, which tests use to check that a text is absent. For
        /// example, Text(path, 3, 1036) reads article 3's name (type 0) in language 1036.
        /// </summary>
        public static string Text(string path, int article, int language, int type = 0)
        {
            var rows = Query(path, $"SELECT Content FROM ArticleInformation WHERE ArticleId = {article} AND LanguageId = {language} AND InformationType = {type}").Rows;
            return rows.Count == 0 ? null : (string)rows[0][0];
        }

        /// <summary>
        /// Removes every line of the form "  &lt;Language Id="n" /&gt;" (two-space indent plus
        /// newline), then inserts the given languages directly after the opening tag. Profile(1031,
        /// 1036) therefore lists 1031 and then 1036, in that order, which matters for the
        /// master-language test.
        /// </summary>
        public static byte[] Profile(params int[] languages)
        {
            var xml = System.IO.File.ReadAllText(ProfilePath);
            xml = System.Text.RegularExpressions.Regex.Replace(xml, "  <Language Id=\"\\d+\" />\\r?\\n", "");
            xml = xml.Replace("<SearchTableProfile>", "<SearchTableProfile>" + string.Concat(languages.Select(l => $"<Language Id=\"{l}\" />")));
            return System.Text.Encoding.UTF8.GetBytes(xml);
        }
    }

    /// <summary>
    /// Every test makes its own catalogue, so no test shares files with another.
    /// </summary>
    public class SearchTableBuildTests
    {
        [Fact]
        public void NewDbSupporterBuildsATablePerLanguageAndWritesTheZips()
        {
            var path = Catalogue.Make();
            // Uses the unmodified profile, whose languages are the three checked in the loop
            // below.
            var supporter = new NewDbSupporter(path, string.Empty, System.IO.File.ReadAllBytes(Catalogue.ProfilePath));

            // Runs on the loop thread because the build shows its screen there.
            Catalogue.OnUiThread(() => Assert.True(supporter.CheckAndBuildSearchTable(false, false)));

            foreach (var language in new[] { 2057, 1031, 1036 })
            {
                // One table per language, named SearchTable_Default_{language}, with one row for
                // each of the six sample articles.
                var table = Catalogue.Query(path, $"SELECT * FROM \"SearchTable_Default_{language}\" ORDER BY ArticleNodeId");
                Assert.Equal(6, table.Rows.Count);
                // The zip sits next to the catalogue and holds SearchTable({language}).xml.
                // CompareTable ignores row and column order, as DataTableToolTests shows.
                var zip = Path.Combine(Path.GetDirectoryName(path), $"SearchTable({language}).zip");
                using (var archive = ZipFile.OpenRead(zip))
                {
                    var fromZip = new DataTable();
                    fromZip.ReadXml(archive.GetEntry($"SearchTable({language}).xml").Open());
                    Assert.True(DataTableHelper.CompareTable(table, fromZip));
                }
            }
            var english = Catalogue.Query(path, "SELECT * FROM \"SearchTable_Default_2057\" WHERE ArticleNodeId = 1").Rows[0];
            Assert.Equal("Downlight Aura 1001", english["Article_Name"]);
            // Multiple values are joined with "|". Lamp_Flux lists one value per lamp, while
            // Article_Flux holds the single article value.
            Assert.Equal("201|211|221|231|241|251", english["Group_NodeId"]);
            Assert.Equal("Office|Downlights|Aura|Recessed|Indoor|DALI", english["Group_Name"]);
            Assert.Equal("2000|2100|2000", english["Lamp_Flux"]);
            Assert.Equal("2000", english["Article_Flux"]);
            var german = Catalogue.Query(path, "SELECT * FROM \"SearchTable_Default_1031\" WHERE ArticleNodeId = 1").Rows[0];
            Assert.Equal("Büro|Downlights|Aura|Einbau|Innen|DALI", german["Group_Name"]);
            var strip = Catalogue.Query(path, "SELECT * FROM \"SearchTable_Default_2057\" WHERE ArticleNodeId = 6").Rows[0];
            Assert.Equal("401|402", strip["AccessoryCombi_NodeId"]);
            // Accessories within one combination are joined with commas and combinations with "|":
            // combination 401 holds 301, and 402 holds 301 and 302.
            Assert.Equal("301|301,302", strip["AccessoryCombi_Accessories"]);
            Assert.Equal("6|7", strip["AccessoryCombi_Ldc"]);

            // With every table there, nothing is built again and the zips stay.
            var zipTime = System.IO.File.GetLastWriteTimeUtc(Path.Combine(Path.GetDirectoryName(path), "SearchTable(2057).zip"));
            Catalogue.OnUiThread(() => Assert.True(supporter.CheckAndBuildSearchTable(false, false)));
            // An unchanged write time shows the zip was not rewritten on the second call.
            Assert.Equal(zipTime, System.IO.File.GetLastWriteTimeUtc(Path.Combine(Path.GetDirectoryName(path), "SearchTable(2057).zip")));
        }

        [Fact]
        public void IncompleteLanguagesAreFoundAndFilledFromTheDefaults()
        {
            var path = Catalogue.Make();
            var dba = new DBA(path);
            dba.OpenDBConnection();
            // Returns the number of incomplete languages and outputs their list; in the sample
            // only 1036 lacks texts.
            Assert.Equal(1, LdiTableHelper.GetIncompleteLanguages(LdiTableHelper.LanguageDependentTable.ArticleInformation, new List<int> { 2057, 1031, 1036 }, dba, out var missing));
            Assert.Equal(new List<int> { 1036 }, missing);
            // 15 rows are added for 1036; the second check then finds it complete.
            Assert.Equal(15, LdiTableHelper.FillLanguageDependentInfos(missing, dba));
            Assert.Equal(0, LdiTableHelper.GetIncompleteLanguages(LdiTableHelper.LanguageDependentTable.ArticleInformation, new List<int> { 1036 }, dba, out missing));
            dba.CloseDBConnection();
            // Article 3 had no French name, so the default text was copied in; article 1's
            // existing French text is kept.
            Assert.Equal("Spot Beam 2001", Catalogue.Text(path, 3, 1036));
            Assert.Equal("Downlight encastré Aura 1001", Catalogue.Text(path, 1, 1036));
        }

        /// <summary>
        /// The missing French text comes from the first listed language that has it, or from the
        /// LanguageId 0 row when neither does. In the third case, neither 1036 nor 1040 has it, so
        /// "Default Beam" is used.
        /// </summary>
        [Theory]
        [InlineData(new[] { 2057, 1036 }, "Spot Beam 2001")]
        [InlineData(new[] { 1031, 1036 }, "Strahler Beam 2001")]
        [InlineData(new[] { 1036, 1040 }, "Default Beam")]
        public void TheScreenFillsMissingTextsFromTheFirstMasterLanguage(int[] languages, string frenchName)
        {
            // The update makes the default name differ from the English one, so the third case is
            // distinguishable. The delete makes 1031 incomplete for article 4.
            var path = Catalogue.Make("UPDATE ArticleInformation SET Content = 'Default Beam' WHERE ArticleId = 3 AND LanguageId = 0 AND InformationType = 0;" +
                                      "DELETE FROM ArticleInformation WHERE ArticleId = 4 AND LanguageId = 1031;");

            Catalogue.OnUiThread(() => Assert.True(new NewDbSupporter(path, string.Empty, Catalogue.Profile(languages)).CheckAndBuildSearchTable(false, false)));

            Assert.Equal(frenchName, Catalogue.Text(path, 3, 1036));
            // A master language that is incomplete itself is filled from the defaults first.
            Assert.Equal(languages.Contains(1031) ? "Linear Lumo 3001" : null, Catalogue.Text(path, 4, 1031));
            var french = Catalogue.Query(path, "SELECT Article_Name FROM \"SearchTable_Default_1036\" WHERE ArticleNodeId = 3");
            Assert.Equal(frenchName, french.Rows[0][0]);
        }

        /// <summary>
        /// SearchTableManager reports completion through OnFinished. The handler is attached before
        /// the build starts so that a quick finish is not missed, and the wait is capped at 60
        /// seconds. Only language 2057 is built.
        /// </summary>
        private static SearchTableManager BuildAndWait(string path, List<KeyValuePair<ProductParts, SearchCategories>> criteria, List<MultiValueInformation> settings, out RunWorkerCompletedEventArgs result)
        {
            var manager = new SearchTableManager(path, null, SearchTableType.Default);
            RunWorkerCompletedEventArgs finished = null;
            var done = new ManualResetEventSlim();
            manager.OnFinished += (s, e) => { finished = e; done.Set(); };
            manager.BuildSearchTableInDb(new List<int> { 2057 }, criteria, settings, true, true);
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            result = finished;
            return manager;
        }

        private static KeyValuePair<ProductParts, SearchCategories> Criterion(ProductParts part, SearchCategories category)
        {
            return new KeyValuePair<ProductParts, SearchCategories>(part, category);
        }

        [Fact]
        public void MultiValuesAreJoinedAndCutAtMaxItemsAndSingleValuesKeepTheFirst()
        {
            var path = Catalogue.Make();
            var criteria = new List<KeyValuePair<ProductParts, SearchCategories>> { Criterion(ProductParts.Group, SearchCategories.Name), Criterion(ProductParts.Lamp, SearchCategories.Name), Criterion(ProductParts.Region, SearchCategories.Name) };
            // Group names are joined by "; " and cut at two items, and lamp names by "/" without a
            // limit. Region has no setting, so only its first value is kept.
            var settings = new List<MultiValueInformation> { new MultiValueInformation(ProductParts.Group, SearchCategories.Name, "; ", 2), new MultiValueInformation(ProductParts.Lamp, SearchCategories.Name, "/") };

            BuildAndWait(path, criteria, settings, out var result);

            Assert.Null(result.Error);
            var row = Catalogue.Query(path, "SELECT * FROM \"SearchTable_Default_2057\" WHERE ArticleNodeId = 1").Rows[0];
            // Of the six group names (see the first test), only the first two remain.
            Assert.Equal("Office; Downlights", row["Group_Name"]);
            Assert.Equal("LED 20W 3000K/LED 20W 4000K/LED 22W 4000K CRI90", row["Lamp_Name"]);
            Assert.Equal("Europe", row["Region_Name"]);
            // Columns are ArticleNodeId, then one Part_Category column per criterion, in the order
            // the criteria were given.
            Assert.Equal(new[] { "ArticleNodeId", "Group_Name", "Lamp_Name", "Region_Name" }, row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        [Fact]
        public void AFailingArticleIsRecordedAndSkipped()
        {
            // Without these rows, article 2 fails during the build.
            var path = Catalogue.Make("DELETE FROM ArticleInformation WHERE ArticleId = 2 AND InformationType = 1;");
            var manager = BuildAndWait(path, new List<KeyValuePair<ProductParts, SearchCategories>> { Criterion(ProductParts.Article, SearchCategories.Name) }, new List<MultiValueInformation>(), out var result);

            // The failure neither sets Error nor cancels the build; article 2 is simply missing
            // from the table.
            Assert.Null(result.Error);
            Assert.False(result.Cancelled);
            var ids = Catalogue.Query(path, "SELECT ArticleNodeId FROM \"SearchTable_Default_2057\" ORDER BY ArticleNodeId").Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0]));
            Assert.Equal(new[] { 1, 3, 4, 5, 6 }, ids);
            // The failure is recorded once in each list, and the two entries are linked by
            // InternalIdentifier.
            var error = Assert.Single(manager.EntryErrors);
            Assert.Equal(2, error.ArticleId);
            Assert.Equal(2057, error.LanguageId);
            Assert.Equal(SearchCategories.Number, error.Category);
            var invalid = Assert.Single(manager.InvalidArticles);
            Assert.Equal("Downlight Aura 1002", invalid.ArticleName);
            Assert.Equal(error.InternalIdentifier, invalid.InternalIdentifier);
        }

        [Fact]
        public void UnknownCriteriaAreRefused()
        {
            var manager = new SearchTableManager(Catalogue.Make(), null, SearchTableType.Default);
            // Region with Flux is refused by a synchronous throw when the build is requested;
            // settings may be null in that call.
            Assert.Throws<NotSupportedException>(() => manager.BuildSearchTableInDb(new List<int> { 2057 },
                new List<KeyValuePair<ProductParts, SearchCategories>> { Criterion(ProductParts.Region, SearchCategories.Flux) }, null, false, false));
        }

        [Fact]
        public void AbortingOrFailingTheBuildGivesNoSuccess()
        {
            // Runs the build and answers Yes when asked to abort; with close, closes the dialog as the user does.
            bool Build(string path, byte[] profile, bool refill, bool close, out bool asked)
            {
                bool yesClicked = false, built = true;
                Catalogue.OnUiThread(() =>
                {
                    // A WinForms timer ticks on the loop thread, and that loop keeps pumping while
                    // the build's dialogs are modal. This lets the test click buttons and close
                    // forms during the build.
                    var closing = new System.Windows.Forms.Timer { Interval = 50 };
                    // Starts as true when close is false, so the timer never closes the screen in
                    // that case.
                    var closed = !close;
                    closing.Tick += (s, e) =>
                    {
                        // ToList copies OpenForms first, because clicking and closing change the
                        // collection during the loop.
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            // Matches a button whose text reads Yes once the mnemonic ampersand is
                            // removed.
                            var yes = form.Controls.Cast<Control>().FirstOrDefault(c => c is Button && c.Text.Replace("&", "") == "Yes");
                            if (yes != null)
                            {
                                yesClicked = true;
                                ((Button)yes).PerformClick();
                            }
                            else if (form is BuildSearchTableScreen && !closed)
                            {
                                // As the user closes it; the tick returns before the question is asked.
                                closed = true;
                                form.BeginInvoke((Action)form.Close);
                            }
                        }
                    };
                    closing.Start();

                    // The refill value is passed for both flags.
                    built = new NewDbSupporter(path, string.Empty, profile).CheckAndBuildSearchTable(refill, refill);
                    // Stopped right after the build so that leftover ticks cannot act on forms of
                    // the next test.
                    closing.Stop();
                });
                asked = yesClicked;
                return built;
            }

            // Adds 300 copies of article 1 (ids 1000 to 1299) so the build runs long enough for
            // the close to land mid-build.
            var articles = string.Concat(Enumerable.Range(1000, 300).Select(i =>
                $"INSERT INTO Article SELECT {i}, SortNo, Picture, ProductType, IkRating, Length, Width, Height, Diameter FROM Article WHERE Id = 1;" +
                $"INSERT INTO ArticleInformation SELECT {i}, LanguageId, InformationType, Content FROM ArticleInformation WHERE ArticleId = 1;"));
            var catalogue = Catalogue.Make(articles);
            // Closing the screen asks whether to abort; answering Yes makes the result false and
            // no zip is written.
            Assert.False(Build(catalogue, Catalogue.Profile(2057), false, true, out var asked));
            Assert.True(asked);
            Assert.False(System.IO.File.Exists(Path.Combine(Path.GetDirectoryName(catalogue), "SearchTable(2057).zip")));

            // A build that fails, here on a criterion named twice, gives no success either, though the
            // table of the build before is still there.
            catalogue = Catalogue.Make();
            // A first build without closing succeeds and leaves a table behind.
            Assert.True(Build(catalogue, Catalogue.Profile(2057), false, false, out asked));
            var name = "<Criterion Part=\"Article\" Category=\"Name\" />";
            // Puts the Article Name criterion into the profile twice.
            var twice = System.Text.Encoding.UTF8.GetBytes(System.Text.Encoding.UTF8.GetString(Catalogue.Profile(2057)).Replace(name, name + name));
            Assert.False(Build(catalogue, twice, true, false, out asked));
            // A Yes question is shown and answered during the failing build as well.
            Assert.True(asked);
        }
    }

    public class DataTableToolTests
    {
        /// <summary>
        /// Columns.Add with only a name creates string columns, so every value is text.
        /// </summary>
        private static DataTable Table(string[] columns, params object[][] rows)
        {
            var table = new DataTable();
            foreach (var column in columns)
                table.Columns.Add(column);
            foreach (var row in rows)
                table.Rows.Add(row);
            return table;
        }

        [Fact]
        public void SorterOrdersByTextAndRefusesAMissingColumn()
        {
            var table = Table(new[] { "ArticleNodeId", "Name" }, new object[] { "9", "nine" }, new object[] { "10", "ten" }, new object[] { "2", "two" }, new object[] { "5", "five" });
            // A missing column returns false.
            Assert.False(DataTableSorter.Sort(ref table, "Number", true));
            Assert.True(DataTableSorter.Sort(ref table, "ArticleNodeId", true));
            // Values sort as text, so "10" comes before "2"; Name values move together with their
            // rows.
            Assert.Equal(new[] { "10", "2", "5", "9" }, table.Rows.Cast<DataRow>().Select(r => (string)r[0]));
            Assert.Equal("ten", table.Rows[0]["Name"]);
        }

        [Fact]
        public void CompareTableMatchesRowsWhateverTheirOrderAndColumnOrder()
        {
            var first = Table(new[] { "ArticleNodeId", "Name", "Flux" }, new object[] { "2", "Spot", "1200" }, new object[] { "1", "Downlight", "2000" });
            var reordered = Table(new[] { "Flux", "ArticleNodeId", "Name" }, new object[] { "2000", "1", "Downlight" }, new object[] { "1200", "2", "Spot" });
            Assert.True(DataTableHelper.CompareTable(first, reordered));

            var changed = Table(new[] { "Flux", "ArticleNodeId", "Name" }, new object[] { "2000", "1", "Downlight" }, new object[] { "1300", "2", "Spot" });
            Assert.False(DataTableHelper.CompareTable(first, changed));
            // Different column names, or a different number of columns, make the tables unequal.
            Assert.False(DataTableHelper.CompareTable(first, Table(new[] { "Id", "Name", "Flux" })));
            Assert.False(DataTableHelper.CompareTable(first, Table(new[] { "ArticleNodeId", "Name" }, new object[] { "1", "Downlight" }, new object[] { "2", "Spot" })));
        }

        [Fact]
        public void ResultStringHasHeaderBlankLineAndRows()
        {
            DataTableHelper.PrintTable(Table(new[] { "ArticleNodeId", "Name" }, new object[] { "1", "Downlight" }));
            // The header is tab-separated and followed by a blank line; each row ends with
            // Environment.NewLine.
            Assert.Equal("ArticleNodeId\tName" + Environment.NewLine + Environment.NewLine + "1\tDownlight" + Environment.NewLine, DataTableHelper.ResultString);
        }

        [Fact]
        public void TimeItAddsUpIntervalsAndResets()
        {
            TimeIt.Clear();
            TimeIt.Start("build");
            Thread.Sleep(30);
            TimeIt.Stop("build");
            TimeIt.Start("build");
            Thread.Sleep(30);
            TimeIt.Stop("build");
            TimeIt.Stop("never started");
            // Both intervals add up under the one name; stopping a name that was never started
            // adds no line.
            var total = int.Parse(TimeIt.ResultString.Split(':')[1].Replace("ms", "").Trim());
            Assert.InRange(total, 55, 1000);
            // A second read shows 0ms, so reading ResultString resets the totals; the line ends
            // with a fixed "\r\n".
            Assert.Equal("build : 0ms\r\n", TimeIt.ResultString);
            TimeIt.Start("build");
            Thread.Sleep(20);
            // Reset discards the interval that is still running.
            TimeIt.Reset("build");
            Assert.Equal("build : 0ms\r\n", TimeIt.ResultString);
        }

        [Fact]
        public void MultiValueInformationPrintsUpToItsLimitAndEqualsByField()
        {
            // CanBePrinted stays true until PrintedItems reaches the limit; without a limit, it
            // stays true at 100 items.
            var limited = new MultiValueInformation(ProductParts.Lamp, SearchCategories.Flux, "|", 2);
            Assert.True(limited.CanBePrinted);
            limited.PrintedItems = 2;
            Assert.False(limited.CanBePrinted);
            var unlimited = new MultiValueInformation(ProductParts.Lamp, SearchCategories.Flux, ";") { PrintedItems = 100 };
            Assert.True(unlimited.CanBePrinted);

            // Equality depends only on part and category, not on separator or limit; comparing
            // with null gives false.
            Assert.True(limited.Equals(unlimited));
            Assert.False(limited.Equals(new MultiValueInformation(ProductParts.Lamp, SearchCategories.Power, "|", 2)));
            Assert.False(limited.Equals(null));
            // The field name is Part_Category, the same form as the search table's columns.
            Assert.Equal("Lamp_Flux", limited.GetFieldName());
        }
    }
}
