/*
 * BuildSearchTableInDb works on the calling thread first. It rejects criteria that have no entry
 * in Expressions, reads all article ids and keeps only the languages to build, then starts Build
 * on a fresh BackgroundWorker. Build opens its own connection and fills each language's table
 * inside one transaction. The row values come from ArticleValues, which asks ReadValues for each
 * criterion's SQL rows and Join for the text kept from them. EntryErrors and InvalidArticles are
 * filled on the worker thread, so they are complete only once OnFinished has fired.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;

using Dial.Infrastructure.Logging;
using SearchTableWorksEnums;
using Structure;

namespace SearchTableWorks
{
    /// <summary>
    /// Builds the search tables of a catalogue on a background worker: one table per language, one
    /// row per article with its ArticleNodeId, one column per criterion named by
    /// MultiValueInformation.GetFieldName(). A criterion with a setting keeps all its values, joined
    /// with the setting's delimiter and cut at its MaxItems; one without keeps its first value.
    /// </summary>
    public class SearchTableManager : IDisposable
    {
        /// <summary>Where the values of each product part come from, for one article.</summary>
        private static readonly Dictionary<ProductParts, string> Sources = new Dictionary<ProductParts, string>
        {
            [ProductParts.Article] = "FROM Article a WHERE a.Id = @article",
            [ProductParts.DesignCriteria] = "FROM DesignCriterion d WHERE d.ArticleId = @article AND d.Type = @category ORDER BY d.Value",
            [ProductParts.Mounting] = "FROM Mounting m WHERE m.ArticleId = @article ORDER BY m.MountingType",
            [ProductParts.Group] = "FROM ArticleGroupElement ag JOIN GroupElement g ON g.Id = ag.ElementId WHERE ag.ArticleId = @article ORDER BY g.Id",
            [ProductParts.Region] = "FROM ArticleRegion ar JOIN Region r ON r.Id = ar.RegionId WHERE ar.ArticleId = @article ORDER BY r.Id",
            [ProductParts.Leo] = "FROM Leo o WHERE o.ArticleId = @article ORDER BY o.Id",
            [ProductParts.Equipment] = "FROM Equipment e JOIN Leo o ON o.Id = e.LeoId WHERE o.ArticleId = @article ORDER BY o.Id, e.SortNo",
            [ProductParts.Lamp] = "FROM Lamp l WHERE l.Id IN (SELECT e.LampId FROM Equipment e JOIN Leo o ON o.Id = e.LeoId WHERE o.ArticleId = @article) ORDER BY l.Id",
            [ProductParts.Accessory] = "FROM Accessory c WHERE c.Id IN (SELECT i.AccessoryId FROM AccessoryCombiItem i JOIN AccessoryCombi k ON k.Id = i.CombiId WHERE k.ArticleId = @article) ORDER BY c.Id",
            [ProductParts.AccessoryCombi] = "FROM AccessoryCombi k WHERE k.ArticleId = @article ORDER BY k.Id",
        };

        /// <summary>
        /// Joins each of the article's Leos to its equipment with the lowest SortNo and to that
        /// equipment's lamp. It refers to a.Id, so it only works inside the Article source. The
        /// Flux and Power sums add one term per Leo: two Leos whose first equipment holds 2 lamps
        /// of 1000 lm and 1 lamp of 500 lm give 2500.
        /// </summary>
        private const string FirstEquipment = "FROM Leo o JOIN Equipment e ON e.Id = (SELECT Id FROM Equipment WHERE LeoId = o.Id ORDER BY SortNo LIMIT 1) JOIN Lamp l ON l.Id = e.LampId WHERE o.ArticleId = a.Id";
        /// <summary>
        /// File ids of the modifications of combi k. When a modification has members, the join
        /// follows each member's ModificationId. When it has none, the LEFT JOIN and COALESCE fall
        /// back to the modification's own id. The AccessoryCombi Ldc expression takes one such id,
        /// or 0 when there is none.
        /// </summary>
        private const string ModifiedLdc = "SELECT f.FileId FROM Modification m LEFT JOIN ModificationMember mm ON mm.CombiModificationId = m.Id " +
            "JOIN ModificationFile f ON f.ModificationId = COALESCE(mm.ModificationId, m.Id) WHERE m.ArticleId = k.ArticleId AND m.CombiId = k.Id";

        /// <summary>The value each criterion reads from its product part's source, or its own query.</summary>
        private static readonly Dictionary<(ProductParts, SearchCategories), string> Expressions = new Dictionary<(ProductParts, SearchCategories), string>
        {
            // An expression that begins with "SELECT " runs as it stands and may return several
            // rows, as the Article AdditionalInfo one does. Any other expression, including a
            // bracketed subquery, is placed between SELECT and its part's entry in Sources. So
            // (Article, Name) gives one row, while (Lamp, Flux) gives one row per lamp in the
            // article's equipment. The Group Name falls back to language 0 when the language has
            // no name.
            [(ProductParts.Article, SearchCategories.Name)] = "(SELECT Content FROM ArticleInformation WHERE ArticleId = a.Id AND LanguageId = @lang AND InformationType = 0)",
            [(ProductParts.Article, SearchCategories.Number)] = "(SELECT Content FROM ArticleInformation WHERE ArticleId = a.Id AND LanguageId = @lang AND InformationType = 1)",
            [(ProductParts.Article, SearchCategories.Description)] = "(SELECT Content FROM ArticleInformation WHERE ArticleId = a.Id AND LanguageId = @lang AND InformationType = 2)",
            [(ProductParts.Article, SearchCategories.Picture)] = "a.Picture",
            [(ProductParts.Article, SearchCategories.Ldc)] = "(SELECT Ldc FROM Leo WHERE ArticleId = a.Id ORDER BY Id LIMIT 1)",
            [(ProductParts.Article, SearchCategories.SortNo)] = "a.SortNo",
            [(ProductParts.Article, SearchCategories.Flux)] = "(SELECT SUM(l.Flux * e.LampCount) " + FirstEquipment + ")",
            [(ProductParts.Article, SearchCategories.Power)] = "(SELECT SUM(l.Power * e.LampCount) " + FirstEquipment + ")",
            [(ProductParts.Article, SearchCategories.Length)] = "a.Length",
            [(ProductParts.Article, SearchCategories.Width)] = "a.Width",
            [(ProductParts.Article, SearchCategories.Height)] = "a.Height",
            [(ProductParts.Article, SearchCategories.Diameter)] = "a.Diameter",
            [(ProductParts.Article, SearchCategories.ProductType)] = "a.ProductType",
            [(ProductParts.Article, SearchCategories.IkRating)] = "a.IkRating",
            [(ProductParts.Article, SearchCategories.AdditionalInfo)] = "SELECT Key || '=' || Value FROM AdditionalInfo WHERE ArticleId = @article ORDER BY Key",
            [(ProductParts.Mounting, SearchCategories.MountingType)] = "m.MountingType",
            [(ProductParts.Group, SearchCategories.NodeId)] = "g.Id",
            [(ProductParts.Group, SearchCategories.Key)] = "g.GroupKey",
            [(ProductParts.Group, SearchCategories.SortNo)] = "g.SortNo",
            [(ProductParts.Group, SearchCategories.Picture)] = "g.Picture",
            [(ProductParts.Group, SearchCategories.Name)] = "COALESCE((SELECT Name FROM GroupElementName WHERE ElementId = g.Id AND LanguageId = @lang), (SELECT Name FROM GroupElementName WHERE ElementId = g.Id AND LanguageId = 0))",
            [(ProductParts.Region, SearchCategories.NodeId)] = "r.Id",
            [(ProductParts.Region, SearchCategories.Name)] = "r.Name",
            [(ProductParts.Leo, SearchCategories.NodeId)] = "o.Id",
            [(ProductParts.Leo, SearchCategories.Ldc)] = "o.Ldc",
            [(ProductParts.Leo, SearchCategories.Lor)] = "o.Lor",
            [(ProductParts.Leo, SearchCategories.Length)] = "o.SizeY",
            [(ProductParts.Leo, SearchCategories.Width)] = "o.SizeX",
            [(ProductParts.Leo, SearchCategories.Height)] = "o.SizeZ",
            [(ProductParts.Equipment, SearchCategories.NodeId)] = "e.Id",
            [(ProductParts.Equipment, SearchCategories.Lamp)] = "e.LampId",
            [(ProductParts.Equipment, SearchCategories.Count)] = "e.LampCount",
            [(ProductParts.Equipment, SearchCategories.Power)] = "e.TotalLoad",
            [(ProductParts.Lamp, SearchCategories.NodeId)] = "l.Id",
            [(ProductParts.Lamp, SearchCategories.Name)] = "l.Name",
            [(ProductParts.Lamp, SearchCategories.Flux)] = "l.Flux",
            [(ProductParts.Lamp, SearchCategories.Power)] = "l.Power",
            [(ProductParts.Lamp, SearchCategories.ColorTemperature)] = "l.ColorTemperature",
            [(ProductParts.Lamp, SearchCategories.ColorIndex)] = "l.ColorIndex",
            [(ProductParts.Lamp, SearchCategories.LampType)] = "l.LampType",
            [(ProductParts.Lamp, SearchCategories.Socket)] = "l.Socket",
            [(ProductParts.Lamp, SearchCategories.Color)] = "l.Color",
            [(ProductParts.Accessory, SearchCategories.NodeId)] = "c.Id",
            [(ProductParts.Accessory, SearchCategories.Name)] = "c.Name",
            [(ProductParts.Accessory, SearchCategories.Number)] = "c.Number",
            [(ProductParts.Accessory, SearchCategories.Picture)] = "c.Picture",
            [(ProductParts.Accessory, SearchCategories.AccessoryType)] = "c.AccessoryType",
            [(ProductParts.Accessory, SearchCategories.FluxCorrectionFactor)] = "c.FluxCorrectionFactor",
            [(ProductParts.Accessory, SearchCategories.AdditionalInfo)] = "COALESCE((SELECT group_concat(Key || '=' || Value, ';') FROM AdditionalInfo WHERE AccessoryId = c.Id), '')",
            [(ProductParts.AccessoryCombi, SearchCategories.NodeId)] = "k.Id",
            [(ProductParts.AccessoryCombi, SearchCategories.Accessories)] = "(SELECT group_concat(AccessoryId, ',') FROM AccessoryCombiItem WHERE CombiId = k.Id)",
            [(ProductParts.AccessoryCombi, SearchCategories.Ldc)] = "COALESCE((" + ModifiedLdc + " LIMIT 1), 0)",
        };

        static SearchTableManager()
        {
            // A design criterion's type is its category's name.
            foreach (var category in new[] { SearchCategories.MountingPlace, SearchCategories.MountingType, SearchCategories.Adjustability, SearchCategories.Shape,
                         SearchCategories.Protection, SearchCategories.Controlable, SearchCategories.LightDistribution })
                Expressions[(ProductParts.DesignCriteria, category)] = "d.Value";
        }

        private readonly string _dbPath;
        private readonly SearchTableType _searchTableType;
        private readonly ILogger _logger = LoggerFactory.Instance.CreateForType<SearchTableManager>();
        private BackgroundWorker _worker;
        /// <summary>
        /// This is the caller's list itself, not a copy; Join rewrites PrintedItems on these
        /// objects while the worker runs.
        /// </summary>
        private List<MultiValueInformation> _settings;

        /// <summary>
        /// Both events are raised from the worker's own events, with this manager as sender.
        /// BackgroundWorker posts them to the synchronization context of the thread that called
        /// BuildSearchTableInDb. Progress is a percentage from 0 to 100.
        /// </summary>
        public event ProgressChangedEventHandler OnProgressChanged;
        public event RunWorkerCompletedEventHandler OnFinished;

        /// <summary>The failures of the last build, one per article, language and criterion.</summary>
        public List<EntryError> EntryErrors { get; } = new List<EntryError>();

        /// <summary>The articles that the last build left out of a table.</summary>
        public List<InvalidArticle> InvalidArticles { get; } = new List<InvalidArticle>();

        /// <summary>The password is not needed by the catalogue database replacement.</summary>
        public SearchTableManager(string dbPath, string password, SearchTableType searchTableType)
        {
            _dbPath = dbPath;
            _searchTableType = searchTableType;
        }

        /// <summary>
        /// SearchTableType.Default and language 2 give SearchTable_Default_2; the type part is the
        /// enum member name.
        /// </summary>
        public static string TableName(SearchTableType searchTableType, int languageId)
        {
            return $"SearchTable_{searchTableType}_{languageId}";
        }

        public static bool TableExists(DBA dba, string tableName)
        {
            // Looks the name up in SQLite's schema table; every caller here passes a DBA whose
            // connection is already open.
            return dba.ExecuteQuery("SELECT name FROM sqlite_master WHERE type = 'table' AND name = @name",
                new Dictionary<string, object> { ["@name"] = tableName }).Rows.Count > 0;
        }

        /// <summary>
        /// Starts the build of the languages that have no table yet, or of all with alwaysRefill.
        /// overrideExisting drops a table before it is built anew; otherwise its rows are replaced.
        /// </summary>
        public void BuildSearchTableInDb(List<int> languages, List<KeyValuePair<ProductParts, SearchCategories>> criteria, List<MultiValueInformation> settings, bool overrideExisting, bool alwaysRefill)
        {
            // Checked before any database work. A pair with no expression would otherwise fail in
            // ReadValues for every article and be recorded as an entry error each time.
            var unsupported = criteria.Where(c => !Expressions.ContainsKey((c.Key, c.Value))).ToList();
            if (unsupported.Any())
                throw new NotSupportedException("Unsupported search table criteria: " + string.Join(", ", unsupported));

            List<int> articleIds;
            var dba = new DBA(_dbPath);
            dba.OpenDBConnection();
            try
            {
                // Read once on the calling thread, and rows are inserted in this order. This
                // connection is closed before the worker opens its own.
                articleIds = dba.ExecuteQuery("SELECT Id FROM Article ORDER BY SortNo, Id").Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToList();
                // Without alwaysRefill, a language whose table already exists is dropped from the
                // list. If none remain, the worker still runs, inserts nothing and only raises
                // OnFinished.
                languages = languages.Where(l => alwaysRefill || !TableExists(dba, TableName(_searchTableType, l))).ToList();
            }
            finally
            {
                dba.CloseDBConnection();
            }

            _settings = settings;
            EntryErrors.Clear();
            InvalidArticles.Clear();
            _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _worker.DoWork += Build;
            _worker.ProgressChanged += (sender, e) => OnProgressChanged?.Invoke(this, e);
            _worker.RunWorkerCompleted += (sender, e) => OnFinished?.Invoke(this, e);
            _worker.RunWorkerAsync(new BwArgument(articleIds, criteria, languages, overrideExisting));
        }

        private void Build(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            var argument = (BwArgument)e.Argument;
            // Column i of the insert and value i from ArticleValues come from the same criteria
            // list in the same order, which is what pairs @p{i} with its column.
            var columns = argument.InfoList.Select(c => FieldName(c)).ToList();
            // There is one step per language and article: 3 languages of 200 articles give 600
            // steps, so the 150th row reports 150 * 100 / 600 = 25 percent. The minimum of 1 keeps
            // the divisor above zero.
            var steps = Math.Max(1, argument.LangIdList.Count * argument.IDList.Count);
            var done = 0;

            var dba = new DBA(_dbPath);
            dba.OpenDBConnection();
            try
            {
                foreach (var languageId in argument.LangIdList)
                {
                    var table = TableName(_searchTableType, languageId);
                    // Each language has its own transaction around PrepareTable and all its
                    // inserts. A cancel rolls back only the language in progress, including a
                    // dropped or emptied table; languages committed earlier stay.
                    dba.ExecuteNonQuery("BEGIN");
                    PrepareTable(dba, table, columns, argument.OverrideExisting);
                    // With columns A and B this reads INSERT INTO "SearchTable_Default_0"
                    // (ArticleNodeId, "A", "B") VALUES (@id, @p0, @p1).
                    var insert = $"INSERT INTO \"{table}\" (ArticleNodeId{string.Concat(columns.Select(c => $", \"{c}\""))}) " +
                                 $"VALUES (@id{string.Concat(columns.Select((c, i) => $", @p{i}"))})";

                    foreach (var articleId in argument.IDList)
                    {
                        // Checked before each article. e.Cancel makes OnFinished report Cancelled,
                        // and the return skips COMMIT while finally still closes the connection.
                        if (worker.CancellationPending)
                        {
                            dba.ExecuteNonQuery("ROLLBACK");
                            e.Cancel = true;
                            return;
                        }

                        var values = ArticleValues(dba, articleId, languageId, argument.InfoList);
                        // A null result leaves the article out of this language's table, but it
                        // still counts as a progress step.
                        if (values != null)
                        {
                            var parameters = new Dictionary<string, object> { ["@id"] = articleId };
                            for (var i = 0; i < values.Count; i++)
                                parameters["@p" + i] = values[i];
                            dba.ExecuteNonQuery(insert, parameters);
                        }
                        worker.ReportProgress(++done * 100 / steps);
                    }
                    dba.ExecuteNonQuery("COMMIT");
                }
            }
            catch (Exception exception)
            {
                // Logged, then rethrown so that BackgroundWorker hands the exception to OnFinished
                // in its Error property.
                _logger.Error(exception, "Building the search tables failed.");
                throw;
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        private static string FieldName(KeyValuePair<ProductParts, SearchCategories> criterion)
        {
            // Uses a throwaway MultiValueInformation with null as its last argument, so the
            // caller's settings objects take no part in naming the columns.
            return new MultiValueInformation(criterion.Key, criterion.Value, null).GetFieldName();
        }

        private static void PrepareTable(DBA dba, string table, List<string> columns, bool dropExisting)
        {
            // An existing table that is kept gets its missing criterion columns added as TEXT and
            // all its rows deleted. Columns no longer asked for stay and are null in the new rows.
            // With dropExisting, an existing table is dropped and created anew; an absent table is
            // simply created.
            if (TableExists(dba, table))
            {
                if (!dropExisting)
                {
                    var existing = dba.ExecuteQuery($"PRAGMA table_info(\"{table}\")").Rows.Cast<DataRow>().Select(r => (string)r["name"]).ToList();
                    foreach (var column in columns.Except(existing))
                        dba.ExecuteNonQuery($"ALTER TABLE \"{table}\" ADD COLUMN \"{column}\" TEXT");
                    dba.ExecuteNonQuery($"DELETE FROM \"{table}\"");
                    return;
                }
                dba.ExecuteNonQuery($"DROP TABLE \"{table}\"");
            }
            // ArticleNodeId is the primary key, so each article id appears at most once per table.
            // Criterion columns are TEXT because ReadValues returns every value as a string.
            dba.ExecuteNonQuery($"CREATE TABLE \"{table}\" (ArticleNodeId INTEGER PRIMARY KEY{string.Concat(columns.Select(c => $", \"{c}\" TEXT"))})");
        }

        /// <summary>
        /// The article's value of each criterion, or null when the article cannot be listed: it has
        /// no name or number in the language, or a criterion cannot be read. Such an article is
        /// recorded in EntryErrors and InvalidArticles.
        /// </summary>
        private List<string> ArticleValues(DBA dba, int articleId, int languageId, List<KeyValuePair<ProductParts, SearchCategories>> criteria)
        {
            // FirstOrDefault gives null when the article row is missing, and ReadValues turns a
            // NULL Content into an empty string, so both count as absent.
            var name = ReadValues(dba, ProductParts.Article, SearchCategories.Name, articleId, languageId).FirstOrDefault();
            var number = ReadValues(dba, ProductParts.Article, SearchCategories.Number, articleId, languageId).FirstOrDefault();
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(number))
            {
                var category = string.IsNullOrEmpty(name) ? SearchCategories.Name : SearchCategories.Number;
                RecordError(articleId, languageId, category, ProductParts.Article, null, $"The article has no {category.ToString().ToLower()} in language {languageId}.", number, name);
                return null;
            }

            var values = new List<string>();
            foreach (var criterion in criteria)
            {
                try
                {
                    // The first criterion that throws ends the article: its error is recorded and
                    // the criteria after it are not read.
                    values.Add(Join(criterion, ReadValues(dba, criterion.Key, criterion.Value, articleId, languageId)));
                }
                catch (Exception exception)
                {
                    RecordError(articleId, languageId, criterion.Value, criterion.Key, exception, exception.Message, number, name);
                    return null;
                }
            }
            return values;
        }

        private static List<string> ReadValues(DBA dba, ProductParts part, SearchCategories category, int articleId, int languageId)
        {
            var expression = Expressions[(part, category)];
            var sql = expression.StartsWith("SELECT ") ? expression : $"SELECT {expression} {Sources[part]}";
            var rows = dba.ExecuteQuery(sql, new Dictionary<string, object>
            {
                ["@article"] = articleId,
                ["@lang"] = languageId,
                ["@category"] = category.ToString()
            }).Rows;
            // NULL becomes an empty string and other values are formatted with the invariant
            // culture, so 1.5 stays "1.5" even under a locale with a decimal comma.
            return rows.Cast<DataRow>().Select(r => r[0] is DBNull ? string.Empty : Convert.ToString(r[0], CultureInfo.InvariantCulture)).ToList();
        }

        private string Join(KeyValuePair<ProductParts, SearchCategories> criterion, List<string> values)
        {
            // Without a matching setting, or with no settings list, only the first row is kept,
            // and no rows give an empty string.
            var setting = _settings?.FirstOrDefault(s => s.ProductPart == criterion.Key && s.SearchCategory == criterion.Value);
            if (setting == null)
                return values.FirstOrDefault() ?? string.Empty;

            var printed = new List<string>();
            // TakeWhile is lazy, so CanBePrinted is asked again after each increment below. The
            // reset lets one setting object serve every article. With delimiter ";" and rows a and
            // b both allowed, the result is a;b.
            setting.PrintedItems = 0;
            foreach (var value in values.TakeWhile(v => setting.CanBePrinted))
            {
                printed.Add(value);
                setting.PrintedItems++;
            }
            return string.Join(setting.Delimiter, printed);
        }

        private void RecordError(int articleId, int languageId, SearchCategories category, ProductParts part, Exception exception, string message, string number, string name)
        {
            var identifier = "Article " + articleId;
            EntryErrors.Add(new EntryError(articleId, languageId, category, part, exception, message, identifier));
            // EntryErrors gets every failure, but InvalidArticles holds each article only once. It
            // keeps the message, number and name of the article's first failure, even when it
            // fails in several languages.
            if (InvalidArticles.All(a => a.InternalIdentifier != identifier))
                InvalidArticles.Add(new InvalidArticle(identifier, number, name, message));
            if (exception != null)
                _logger.Error(exception, $"{identifier}: {message}");
            else
                _logger.Error($"{identifier}: {message}");
        }

        public void Dispose()
        {
            // Handlers go first, so a build that ends after Dispose reports nothing.
            OnProgressChanged = null;
            OnFinished = null;
            if (_worker != null)
            {
                // CancelAsync only sets the flag that Build checks before each article, and
                // disposing the worker does not stop its thread. A running build goes on until
                // that check and then rolls back its current language.
                _worker.CancelAsync();
                _worker.Dispose();
                _worker = null;
            }
        }
    }
}
