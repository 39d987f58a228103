/*
 * Narrows a list of articles to those matching one chosen filter value per criterion, such as
 * name, mounting type, lamp data, groups or efficiency. Most methods first compare the value with
 * the first entry of the offered values and, when they match, return the input list unchanged, so
 * that entry acts as the "no filter" choice. The rest of the work goes to the shared helpers of
 * the base class, which mostly keep articles whose source data is missing. Calls can be chained,
 * each taking the previous result, since each returns either the same list or a new filtered one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;
using Article = Dial.PlugInComponents.Model.Article;

namespace PremiumPlugInTemplate.Controller
{

    public class FilterController : FilterControllerBase
    {

        /// <summary>
        /// Case-insensitive substring match: both sides are lowercased before the base helper's
        /// Contains, so "led" keeps an article named "Downlight LED 20".
        /// </summary>
        public IList<Article> ArticleName(IList<Article> articles, string value)
        {
            return ArticleBaseFuzzy(articles, article => article.Name.ToLower(), value.ToLower());
        }

        public IList<Article> ArticleNumber(IList<Article> articles, string value)
        {
            return ArticleBaseFuzzy(articles, article => article.Number.ToLower(), value.ToLower());
        }

        /// <summary>
        /// The value is read only for an index above 0, so index 0 (the first, unfiltered entry) or
        /// a negative index leaves it null and returns all articles. An article without a mounting
        /// type list is kept; otherwise one of its mounting types must equal the value.
        /// </summary>
        public IList<Article> MountingType(IList<Article> articles, IList<string> values, int index)
        {
            string value = null;
            if (index > 0)
            {
                value = values[index];
            }
            if (IsEmpty(value)) return articles;

            return articles.Where(article => article.MountingTypes?.Select(mt => mt.MountingType).Any(mt => mt.Equals(value)) ?? true).ToList();
        }




        public IList<Article> MountingType(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            // Exact match on the article's single mounting type; the base helper keeps articles
            // where it is null.
            return ArticleBaseExact(articles, article => article.MountingType, value);
        }



        public IList<Article> LampType(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            return LampBase(articles, lamp => lamp.DCLampType, value);
        }

        public IList<Article> Socket(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            return LampBase(articles, lamp => lamp.Socket, value);
        }



        public IList<Article> LampWattage(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            // Power is formatted with "##.###" in the current culture before comparing, so 35
            // gives "35", 35.5 gives "35.5" and 0 gives "", and the value must be written the same
            // way.
            return LampBase(articles, lamp => lamp.Power.ToString("##.###"), value);
        }



        public IList<Article> GroupName(IList<Article> articles, int groupIdentifier, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            // The group key is built from the number, so identifier 3 looks up "Group3".
            return GroupElementBase(articles, "Group" + groupIdentifier, x => x.Name, value);
        }


        public IList<Article> GroupName(IList<Article> articles, string groupIdentifier, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            return GroupElementBase(articles, groupIdentifier, x => x.Name, value);
        }

        public IList<Article> Protection(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            return DesignCriteriaBase(articles, a => a.DCProtection, value);
        }


        public IList<Article> LengthAndDiameter(IList<Article> articles, IList<string> values, string value)
        {
            try
            {
                // The value is parsed before the unfiltered check: every "m" is removed and the
                // rest converted, so "1.5 m" gives 1.5. Any failure here, including a non-numeric
                // first entry, lands in the catch and returns all articles.
                var val = Convert.ToDouble(value.Replace("m", "").Trim());
                if (values[0] == value) return articles;

                // Exact double equality against either the length or the diameter, so 1.5 must
                // match the stored number exactly.
                var result =
                    articles.Where(a => a.Length == val || a.Diameter == val).ToList();
                return result;
            }
            catch (Exception)
            {
                return articles;
            }

        }

        public IList<Article> LightDistribution(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            return DesignCriteriaBase(articles, a => a.DCLightDistribution, value);
        }

        public IList<Article> NrLampsAndPower(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            // Only the first tuple item is compared; an equipment without the tuple yields null,
            // which never equals a non-null value.
            return EquipmentBase(articles, equipment => equipment.NrLampsAndPower?.Item1, value);
        }



        public IList<Article> ColorTemperature(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            // The lamp's colour temperature is turned into the displayed form, so 3000 becomes
            // "3000 K".
            return LampBase(articles, lamp => lamp.ColorTemperature + " K", value);
        }



        public IList<Article> Cri(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            return LampBase(articles, lamp => lamp.ColorIndex.ToString(), value);
        }



        public IList<Article> ProductTypeName(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            return ArticleBaseExact(articles, article => article.ProductTypeName, value);
        }



        public IList<Article> LuminousFlux(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            // Flux is formatted like the wattage, so 1200 gives "1200"; the string is never null,
            // so every article is tested.
            return ArticleBaseExact(articles, article => article.Flux.ToString("##.###"), value);
        }

        public IList<Article> LightEfficiency(IList<Article> articles, IList<string> values, string value)
        {
            try
            {
                // A value such as "80-100 lm/W" gives min 80 and max 100; a value without a dash
                // makes index 1 fail and falls to the catch, returning all articles.
                var min = Convert.ToInt32(value.Replace(" lm/W", "").Split('-')[0].Trim());
                var max = Convert.ToInt32(value.Replace(" lm/W", "").Split('-')[1].Trim());
                if (values[0] == value) return articles;

                // Both bounds are inclusive: flux 1000 and power 10 give 100, which is kept for
                // "80-100 lm/W".
                var result = articles.Where(a => ((a.Flux / a.Power >= min) && (a.Flux / a.Power <= max)))
                    .ToList();
                return result;
            }
            catch (Exception)
            {
                return articles;
            }
        }

        public IList<Article> LightOutputRatio(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            if (IsEmpty(value)) return articles;


            // Each ratio is shown as a whole percent, for example 0.856 gives "86". A ratio of 0
            // formats as "". Articles with no ratio list are kept.
            return
                articles.Where(
                    a => a.Lor?.Any(r => (r * 100).ToString("###").Equals(value)) ?? true).ToList();
        }



        public IList<Article> NumberOfLightSource(IList<Article> articles, IList<string> values, string value)
        {
            if (values[0] == value) return articles;

            // The number of light sources is formatted with "##.###", so 2 gives "2" and 0 gives
            // "".
            return ArticleBaseExact(articles, article => article.NrLeos.ToString("##.###"), value);
        }
    }

}
