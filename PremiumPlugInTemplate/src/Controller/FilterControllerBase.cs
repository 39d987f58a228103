/*
 * Generic filtering helpers that each take an article list, a selector for the data to compare and
 * the wanted value, and return a new list of matching articles. A value equal to its type's
 * default returns the input list itself. Missing data on an article, such as a null property or
 * list, usually keeps it, except in group filtering, where an absent group key drops it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;
using Article = Dial.PlugInComponents.Model.Article;
using Group = Dial.PlugInComponents.Model.Group;

namespace PremiumPlugInTemplate.Controller
{
    public class FilterControllerBase
    {
        protected bool IsEmpty<TResult>(TResult value)
        {
            // Default is null for strings and 0 for numbers, so "" is not empty while a numeric 0
            // counts as no filter.
            return EqualityComparer<TResult>.Default.Equals(value, default(TResult));

        }


       public IList<Article> GroupElementBase<TResult>(IList<Article> articles, string groupIdentifier, Func<GroupElement, TResult> source, TResult value)
        {
            if (IsEmpty(value)) return articles;

            // The article must have the group key; if the group or its elements are null, the "!=
            // false" test on the null result is true and the article is kept; otherwise any
            // element must match.
            return articles.Where(
                    article =>
                        article.Groups.ContainsKey(groupIdentifier) && article.Groups[groupIdentifier]?.Elements?.Values.Any(groupElement => source(groupElement).Equals(value)) != false)
                .ToList();
        }
       public IList<Article> ArticleBaseExact<TResult>(IList<Article> articles, Func<Article, TResult> source, TResult value)
        {
            if (IsEmpty(value)) return articles;

            // A null selector result keeps the article.
            return articles.Where(article => source(article)?.Equals(value) ?? true).ToList();
        }
       /// <summary>
       /// Filters based on a string that has to be contained in the article property
       /// </summary>
       /// <param name="articles">current articles</param>
       /// <param name="source">the source article property from wich the filter takes om</param>
       /// <param name="value">the value witch the filter will be looking for</param>
       public IList<Article> ArticleBaseFuzzy(IList<Article> articles, Func<Article, string> source, string value)
        {
            if (IsEmpty(value)) return articles;

            // Contains is ordinal and case-sensitive, so callers lowercase both sides first.
            return articles.Where(article => source(article)?.Contains(value) ?? true).ToList();
        }

        public IList<Article> DesignCriteriaBase(IList<Article> articles, Func<Article, List<DcItem>> source, string value)
        {
            if (IsEmpty(value)) return articles;

            // The selector runs twice per article; a null list keeps it, an empty list drops it.
            return
                articles.Where(
                    article =>
                        source(article) == null ||
                        source(article).Any(dc => dc.Value.Equals(value))).ToList();
        }

        public IList<Article> LampBase(IList<Article> articles, Func<Lamp, string> source, string value)
        {
            if (IsEmpty(value)) return articles;

            // Null Lamps keep the article; lamps whose selected string is null are skipped, and an
            // empty list drops it.
            return
                articles.Where(
                    article =>
                        article.Lamps == null ||
                        article.Lamps.Select(source).Where(x => x != null).Any(x => x.Equals(value))).ToList();
        }

        public IList<Article> EquipmentBase<TResult>(IList<Article> articles, Func<Equipment, TResult> source, TResult value)
        {
            if (IsEmpty(value)) return articles;

            // The static Equals tolerates null selector results; null Equipments keep the article.
            return
                articles.Where(
                    article =>
                        article.Equipments == null ||
                        article.Equipments.Any(eq => Equals(source(eq), value))).ToList();
        }
    }

}
