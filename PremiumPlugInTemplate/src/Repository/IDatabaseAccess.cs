/*
 * Contract for the plug-in's data store: concurrent caches of articles, lamps, groups, Leos and
 * regions, plus actions that send, export or save articles. The send, photometry and Uld actions
 * have overloads for an Article, an Article with an equipment id and number, and a batch of
 * spec-search articles. Photometry and Uld also accept a Structure.Article, which ConfigureArticle
 * builds from an Article, an equipment id and a number. Groups is keyed by group key string.
 */
using Dial.PlugInComponents.Model;
using PremiumPlugInTemplate.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace PremiumPlugInTemplate.Repository
{
    public interface IDatabaseAccess
    {
        ConcurrentDictionary<int, Article> Articles { get; }

        ConcurrentDictionary<int, Lamp> Lamps { get; }

        ConcurrentDictionary<string, Group> Groups { get; }

        ConcurrentDictionary<int, Leo> Leos { get; }

        ConcurrentDictionary<int, Region> Regions { get; } 

        Structure.DBA Dba { get; set; }

        byte[] GetLightDist(int id, int size);

        byte[] GetLightDist(Structure.File file, int size);

        void SendToDialux(Article article);

        void SendToDialux(Article article, int equipmentId, string number);

        void SendToDialux(IEnumerable<SpecSearchArticle> articles);

        void ExportPhotometry(Article article);

        void ExportPhotometry(Article article, int equipmentId, string number);

        void ExportPhotometry(Structure.Article article);

        void ExportPhotometry(IEnumerable<SpecSearchArticle> articles);

        void SaveAsUld(Article article);

        void SaveAsUld(Article article, int equipmentId, string number);

        void SaveAsUld(Structure.Article article);

        void SaveAsUld(IEnumerable<SpecSearchArticle> articles);

        Structure.Article ConfigureArticle(Article article, int equipmentId, string number);

        Structure.ManufacturerInfo GetManufacturerInfo();

        void ChangeLanguage(int langId);

        void ChangeRegion(Region region);

        /// <summary>
        /// SearchController applies no regional filter while this is null.
        /// </summary>
        Region SelectedRegion { get; set; }

        event Action ArticlesRead;

        void ExportRolf(List<Article> articles);

        void ExportRolf(Article article);
    }
}
