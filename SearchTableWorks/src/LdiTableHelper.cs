using System.Collections.Generic;
using System.Linq;

using Structure;

namespace SearchTableWorks
{
    /// <summary>
    /// Finds and fills the gaps of the language-dependent texts (names, numbers, descriptions) of a
    /// catalogue. Language 0 holds the default texts, which every language should have too.
    /// </summary>
    public static class LdiTableHelper
    {
        public enum LanguageDependentTable
        {
            ArticleInformation
        }

        private const string MissingRows =
            " FROM ArticleInformation s WHERE s.LanguageId = @source AND NOT EXISTS (SELECT 1 FROM ArticleInformation t" +
            " WHERE t.ArticleId = s.ArticleId AND t.LanguageId = @target AND t.InformationType = s.InformationType)";

        /// <summary>
        /// Lists the languages that lack a text that the default texts have, and returns their count.
        /// </summary>
        public static int GetIncompleteLanguages(LanguageDependentTable table, List<int> languages, DBA dba, out List<int> incompleteLanguages)
        {
            incompleteLanguages = languages.Where(language => System.Convert.ToInt64(dba.ExecuteQuery("SELECT COUNT(*)" + MissingRows,
                new Dictionary<string, object> { ["@source"] = 0, ["@target"] = language }).Rows[0][0]) > 0).ToList();
            return incompleteLanguages.Count;
        }

        /// <summary>Fills the missing texts of the languages from the default texts; returns the rows added.</summary>
        public static int FillLanguageDependentInfos(List<int> languages, DBA dba)
        {
            return FillLanguageDependentInfos(languages, 0, dba);
        }

        /// <summary>Fills the missing texts of the languages from the source language; returns the rows added.</summary>
        public static int FillLanguageDependentInfos(List<int> languages, int sourceLanguage, DBA dba)
        {
            return languages.Sum(language => dba.ExecuteNonQuery(
                "INSERT INTO ArticleInformation (ArticleId, LanguageId, InformationType, Content) SELECT s.ArticleId, @target, s.InformationType, s.Content" + MissingRows,
                new Dictionary<string, object> { ["@source"] = sourceLanguage, ["@target"] = language }));
        }
    }
}
