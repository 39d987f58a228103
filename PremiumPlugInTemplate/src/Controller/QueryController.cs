/*
 * Turns a list of articles into sorted or de-duplicated display strings, one list per filter
 * attribute. QueryControllerBase holds generic helpers that flatten articles, groups, lamps or
 * equipment and project them through a caller-supplied selector. QueryController builds the
 * concrete lists on those helpers or with its own LINQ, formatting numbers as text. String sorting
 * and number formatting follow the current thread culture.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;

namespace PremiumPlugInTemplate.Controller
{
	public class QueryControllerBase
	{
		/// <summary>
		/// Gathers the named group's elements from every article, orders them by SortNo then Name,
		/// projects them, and removes repeats.
		/// </summary>
		public IList<string> GroupElementBase(IList<Article> articles, string groupIdentifier, Func<GroupElement, string> source)
		{
			return (from z in articles.Where(delegate(Article article)
			{
				// Articles with null Groups pass this filter, because the null-conditional
				// comparison is not false, but the next step yields nothing for them; an empty
				// Groups excludes the article.
				if (article.Groups != null && !article.Groups.Any())
				{
					return false;
				}
				return article.Groups?.ContainsKey(groupIdentifier) != false;
			}).SelectMany(delegate(Article article)
			{
				if (article.Groups == null || !article.Groups.ContainsKey(groupIdentifier))
				{
					return new List<GroupElement>();
				}
				ConcurrentDictionary<string, GroupElement> values = article.Groups?[groupIdentifier]?.Elements;
				return (values != null) ? values.Values : null;
			}).OrderBy((GroupElement groupElement) => groupElement.SortNo)
				.ThenBy((GroupElement groupElement) => groupElement.Name)
				.Select(source)
				select z).Distinct().ToList();
		}

		/// <summary>
		/// Applies the selector to each article, drops nulls and repeats, and sorts the strings.
		/// </summary>
		public IList<string> ArticleBase(IList<Article> articles, Func<Article, string> source)
		{
			return (from x in articles.Select(source).Where((string v) => v != null).Distinct()
				orderby x
				select x).ToList();
		}

		/// <summary>
		/// Articles whose selector returns null or an empty list are skipped; the selector runs a
		/// second time to enumerate the items.
		/// </summary>
		public IList<string> DesignCriteriaBase(IList<Article> articles, Func<Article, List<DcItem>> source)
		{
			return (from x in (from article in articles
					where source(article)?.Any() ?? false
					from dc in source(article)
					select dc.Value).Distinct()
				orderby x
				select x).ToList();
		}

		/// <summary>
		/// Flattens all lamps of all articles, then projects, de-duplicates and sorts;
		/// EquipmentBase does the same for equipment.
		/// </summary>
		public IList<string> LampBase(IList<Article> articles, Func<Lamp, string> source)
		{
			return (from x in articles.SelectMany((Article article) => article.Lamps).Select(source).Distinct()
				orderby x
				select x).ToList();
		}

		public IList<string> EquipmentBase(IList<Article> articles, Func<Equipment, string> source)
		{
			return (from x in articles.SelectMany((Article article) => article.Equipments).Select(source).Distinct()
				orderby x
				select x).ToList();
		}
	}
	public class QueryController : QueryControllerBase
	{
		public IList<string> MountingTypes(IList<Article> articles)
		{
			return (from x in from a in articles.SelectMany((Article a) => a.MountingTypes).Select((Mounting m) => m.MountingType)
						.Distinct()
					orderby a
					select a
				select x).ToList();
		}

		public IList<string> LuminousFluxes(IList<Article> articles)
		{
			// Sorting happens on the numbers before formatting, so 95 precedes 1200; the "##.###"
			// format omits a leading zero, giving ".25" for 0.25.
			return (from x in from a in articles.Select((Article a) => a.Flux).Distinct()
						orderby a
						select a
					select x.ToString("##.###")).ToList();
		}

		public IList<string> LightEfficiency(IList<Article> articles)
		{
			// Efficiency is bucketed into ten-lm/W bands: flux 1250 and power 14 give 89.28,
			// truncated to 8, so "80 - 89 lm/W"; ordering by efficiency first keeps the bands
			// ascending.
			return (from a in articles.OrderBy((Article a) => a.Flux / a.Power)
				select $"{(int)(a.Flux / a.Power / 10.0) * 10} - {((int)(a.Flux / a.Power / 10.0) + 1) * 10 - 1} lm/W").Distinct().ToList();
		}

		public IList<string> NumberOfLightSources(IList<Article> articles)
		{
			return (from x in from a in articles.Select((Article a) => a.NrLeos).Distinct()
						orderby a
						select a
					select x.ToString("##.###")).ToList();
		}

		public IList<string> LightOutputRatios(IList<Article> articles)
		{
			// Ratios become percentages and are rounded by "###", so 0.856 gives "86"; the final
			// Distinct merges values that round alike, and a null Lor counts as empty.
			return (from a in articles.SelectMany((Article a) => (from lor in a.Lor ?? new List<double>()
					select lor * 100.0).Distinct()).Distinct()
				orderby a
				select a).Select((double x) => x.ToString("###")).Distinct()
				.ToList();
		}

		public IList<string> LampTypes(IList<Article> articles)
		{
			return LampBase(articles, (Lamp lamp) => lamp.DCLampType);
		}

		public IList<string> Sockets(IList<Article> articles)
		{
			return LampBase(articles, (Lamp lamp) => lamp.Socket);
		}

		public IList<string> LampWattages(IList<Article> articles)
		{
			return (from x in from a in articles.SelectMany((Article article) => article.Lamps).Select((Lamp lamp) => lamp.Power)
						.Distinct()
					orderby a
					select a
				select x.ToString("##.###")).ToList();
		}

		public IList<string> GroupNames(IList<Article> articles, int groupIdentifier)
		{
			// An identifier of 3 looks up the group key "Group3".
			return GroupElementBase(articles, "Group" + $"{groupIdentifier}", (GroupElement x) => x.Name);
		}

		public IList<string> GroupNames(IList<Article> articles, string groupIdentifier)
		{
			return GroupElementBase(articles, groupIdentifier, (GroupElement x) => x.Name);
		}

		public IList<string> Protection(IList<Article> articles)
		{
			return DesignCriteriaBase(articles, (Article a) => a.DCProtection);
		}

		public IList<string> LengthAndDiameter(IList<Article> articles)
		{
			// Diameter is used when positive, else Length; the number is converted with the
			// current culture, and the list is not sorted.
			return (from x in from a in articles
					select ((a.Diameter > 0.0) ? a.Diameter : a.Length) + " m"
				select x).Distinct()
				.ToList();
		}

		public IList<string> LightDistribution(IList<Article> articles)
		{
			return DesignCriteriaBase(articles, (Article a) => a.DCLightDistribution);
		}

		public IList<string> NrLampsAndPower(IList<Article> articles)
		{
			// Null pairs are dropped and repeats removed on both label and power; labels come out
			// in ascending power order.
			return (from eq in (from article in articles
					from eq in article.Equipments
					select eq.NrLampsAndPower).Where((Tuple<string, double> eq) => eq != null)
					.Distinct()
				orderby eq.Item2
				select eq.Item1).ToList();
		}

		public IList<string> ColorTemperature(IList<Article> articles, string cri)
		{
			if (string.IsNullOrEmpty(cri))
			{
				// Strings sort by character, so "10000 K" comes before "2700 K".
				return LampBase(articles, (Lamp lamp) => lamp.ColorTemperature + " K");
			}
			// A non-numeric cri makes Convert.ToInt32 throw; otherwise only lamps with that colour
			// index contribute.
			int value = Convert.ToInt32(cri);
			return (from x in from a in articles.SelectMany((Article article) => from l in article.Lamps
						where l.ColorIndex == value
						select l).Select((Lamp lamp) => lamp.ColorTemperature + " K").Distinct()
					orderby a
					select a
				select x).ToList();
		}

		public IList<string> Cri(IList<Article> articles, string cct)
		{
			if (string.IsNullOrEmpty(cct))
			{
				// Indices sort as strings, so "100" comes before "80".
				return LampBase(articles, (Lamp lamp) => lamp.ColorIndex.ToString());
			}
			// Only lamps whose ColorTemperature equals the given text contribute their colour
			// index.
			return (from x in from a in articles.SelectMany((Article article) => from l in article.Lamps
						where l.ColorTemperature.Equals(cct)
						select l).Select((Lamp lamp) => lamp.ColorIndex.ToString()).Distinct()
					orderby a
					select a
				select x).ToList();
		}

		public IList<string> ProductTypeName(IList<Article> articles)
		{
			return ArticleBase(articles, (Article a) => a.ProductTypeName);
		}
	}
}
