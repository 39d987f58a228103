// Replacement for the maker's ArticleStructureGenerator (Dial.PlugInComponents), called members
// only: it reads a search table as NewDbSupporter writes it (SearchTable(<langId>).zip holding the
// table as XML) and builds the catalogue model with its cross-references. Multi-values are joined
// with '|' as the plug-in's search table profile sets; an accessory's additional infos are
// "key=value" pairs joined with ';', a combination's accessories ids joined with ','.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Dial.PlugInComponents.Model;

namespace Dial.PlugInComponents
{
    public class ArticleStructureGenerator
    {
        private readonly string _searchTablePath;

        public ArticleStructureGenerator(string searchTablePath)
        {
            _searchTablePath = searchTablePath;
        }

        public ConcurrentDictionary<int, Article> Articles { get; } = new ConcurrentDictionary<int, Article>();
        public ConcurrentDictionary<int, Lamp> Lamps { get; } = new ConcurrentDictionary<int, Lamp>();
        public ConcurrentDictionary<string, Group> Groups { get; } = new ConcurrentDictionary<string, Group>();
        public ConcurrentDictionary<int, Leo> Leos { get; } = new ConcurrentDictionary<int, Leo>();
        public ConcurrentDictionary<int, Region> Regions { get; } = new ConcurrentDictionary<int, Region>();

        /// <summary>Raised once the model is built.</summary>
        public event Action StructureCreated;

        /// <summary>Builds the model, on a background task when asked to, then raises StructureCreated.</summary>
        public void ReadArticles(bool inBackground)
        {
            if (inBackground)
                Task.Run(() => Read());
            else
                Read();
        }

        private void Read()
        {
            var table = new DataTable();
            using (var archive = ZipFile.OpenRead(_searchTablePath))
            using (var stream = archive.Entries.Single().Open())
                table.ReadXml(stream);

            var accessories = new Dictionary<int, Accessory>();
            foreach (DataRow row in table.Rows)
                AddArticle(row, accessories);
            StructureCreated?.Invoke();
        }

        private static string Text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToString(row[column], CultureInfo.InvariantCulture) : string.Empty;
        }

        private static List<string> Values(DataRow row, string column)
        {
            var text = Text(row, column);
            return text.Length == 0 ? new List<string>() : text.Split('|').ToList();
        }

        /// <summary>The values of a node's column by position: an empty cell is one empty value.</summary>
        private static List<string> ValuesByPosition(DataRow row, string column) => Text(row, column).Split('|').ToList();

        private static double Number(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        private static int Id(string text) => (int)Number(text);

        private static Dictionary<string, string> Pairs(IEnumerable<string> pairs)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in pairs.Where(p => p.Contains('=')))
                result[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
            return result;
        }

        private static List<DcItem> Criteria(DataRow row, string type) => Values(row, "DesignCriteria_" + type).Select(v => new DcItem { Value = v }).ToList();

        private void AddArticle(DataRow row, Dictionary<int, Accessory> accessories)
        {
            var article = new Article
            {
                NodeId = Id(Text(row, "ArticleNodeId")),
                Name = Text(row, "Article_Name"),
                Number = Text(row, "Article_Number"),
                DescriptionText = Text(row, "Article_Description"),
                Picture = Id(Text(row, "Article_Picture")),
                Ldc = Id(Text(row, "Article_Ldc")),
                SortNo = Id(Text(row, "Article_SortNo")),
                Flux = Number(Text(row, "Article_Flux")),
                TotalFlux = Number(Text(row, "Article_Flux")),
                Power = Number(Text(row, "Article_Power")),
                Length = Number(Text(row, "Article_Length")),
                Width = Number(Text(row, "Article_Width")),
                Height = Number(Text(row, "Article_Height")),
                Diameter = Number(Text(row, "Article_Diameter")),
                ProductTypeName = Text(row, "Article_ProductType"),
                IkRating = Text(row, "Article_IkRating"),
                AdditionalInfos = Pairs(Values(row, "Article_AdditionalInfo")),
                MountingTypes = Values(row, "Mounting_MountingType").Select(m => new Mounting { MountingType = m }).ToList(),
                DCMountingPlace = Criteria(row, "MountingPlace"),
                DCMountingType = Criteria(row, "MountingType"),
                DCAdjustability = Criteria(row, "Adjustability"),
                DCShape = Criteria(row, "Shape"),
                DCProtection = Criteria(row, "Protection"),
                DCControlable = Criteria(row, "Controlable"),
                DCLightDistribution = Criteria(row, "LightDistribution"),
            };
            article.MountingType = article.MountingTypes.FirstOrDefault()?.MountingType;

            var groupIds = Values(row, "Group_NodeId");
            var keys = ValuesByPosition(row, "Group_Key");
            var names = ValuesByPosition(row, "Group_Name");
            var sortNos = ValuesByPosition(row, "Group_SortNo");
            var pictures = ValuesByPosition(row, "Group_Picture");
            for (var i = 0; i < groupIds.Count; i++)
            {
                var group = Groups.GetOrAdd(keys[i], key => new Group { Key = key });
                var element = group.Elements.GetOrAdd(groupIds[i], id => new GroupElement { NodeId = Id(id), Name = names[i], SortNo = Id(sortNos[i]), Picture = Id(pictures[i]) });
                element.UsedInArticles.Add(article);
                article.Groups.GetOrAdd(keys[i], key => new Group { Key = key }).Elements[groupIds[i]] = element;
            }

            var regionNames = ValuesByPosition(row, "Region_Name");
            foreach (var (id, i) in Values(row, "Region_NodeId").Select((id, i) => (id, i)))
            {
                var region = Regions.GetOrAdd(Id(id), key => new Region { NodeId = key, Name = regionNames[i] });
                region.UsedInArticles.Add(article);
                article.Regions.Add(region);
            }

            var lampColumns = new[] { "Name", "Flux", "Power", "ColorTemperature", "ColorIndex", "LampType", "Socket", "Color" }.ToDictionary(c => c, c => ValuesByPosition(row, "Lamp_" + c));
            foreach (var (id, i) in Values(row, "Lamp_NodeId").Select((id, i) => (id, i)))
            {
                var lamp = Lamps.GetOrAdd(Id(id), key => new Lamp
                {
                    NodeId = key, Name = lampColumns["Name"][i], Flux = Number(lampColumns["Flux"][i]), Power = Number(lampColumns["Power"][i]),
                    ColorTemperature = lampColumns["ColorTemperature"][i], ColorIndex = Id(lampColumns["ColorIndex"][i]),
                    DCLampType = lampColumns["LampType"][i], Socket = lampColumns["Socket"][i], Color = lampColumns["Color"][i]
                });
                lamp.UsedInArticles.Add(article);
                article.Lamps.Add(lamp);
            }

            var equipmentLamps = ValuesByPosition(row, "Equipment_Lamp");
            var counts = ValuesByPosition(row, "Equipment_Count");
            var loads = ValuesByPosition(row, "Equipment_Power");
            foreach (var (id, i) in Values(row, "Equipment_NodeId").Select((id, i) => (id, i)))
            {
                var lamp = article.Lamps.First(l => l.NodeId == Id(equipmentLamps[i]));
                var count = Id(counts[i]);
                article.Equipments.Add(new Equipment
                {
                    NodeId = Id(id), Lamps = { lamp }, TotalLoad = Number(loads[i]),
                    NrLampsAndPower = Tuple.Create($"{count} x {lamp.Power.ToString(CultureInfo.InvariantCulture)} W", count * lamp.Power)
                });
            }

            var leoColumns = new[] { "Ldc", "Lor", "Length", "Width", "Height" }.ToDictionary(c => c, c => ValuesByPosition(row, "Leo_" + c));
            foreach (var (id, i) in Values(row, "Leo_NodeId").Select((id, i) => (id, i)))
            {
                var leo = new Leo
                {
                    NodeId = Id(id), Ldc = Id(leoColumns["Ldc"][i]), Lor = Number(leoColumns["Lor"][i]), UsedInArticle = article,
                    SizeY = Number(leoColumns["Length"][i]), SizeX = Number(leoColumns["Width"][i]), SizeZ = Number(leoColumns["Height"][i])
                };
                Leos[leo.NodeId] = leo;
                article.Leos.Add(leo);
                article.Lor.Add(leo.Lor);
            }

            var accessoryColumns = new[] { "Name", "Number", "Picture", "AccessoryType", "FluxCorrectionFactor", "AdditionalInfo" }.ToDictionary(c => c, c => ValuesByPosition(row, "Accessory_" + c));
            foreach (var (id, i) in Values(row, "Accessory_NodeId").Select((id, i) => (id, i)))
            {
                if (!accessories.TryGetValue(Id(id), out var accessory))
                    accessories[Id(id)] = accessory = new Accessory
                    {
                        NodeId = Id(id), Name = accessoryColumns["Name"][i], Number = accessoryColumns["Number"][i], Picture = Id(accessoryColumns["Picture"][i]),
                        AccessoryType = accessoryColumns["AccessoryType"][i], FluxCorrectionFactor = Number(accessoryColumns["FluxCorrectionFactor"][i]),
                        AdditionalInfos = Pairs(accessoryColumns["AdditionalInfo"][i].Split(';'))
                    };
                article.Accessories.Add(accessory);
            }

            var combiAccessories = ValuesByPosition(row, "AccessoryCombi_Accessories");
            var combiLdcs = ValuesByPosition(row, "AccessoryCombi_Ldc");
            foreach (var (id, i) in Values(row, "AccessoryCombi_NodeId").Select((id, i) => (id, i)))
            {
                var combi = new AccessoryCombi { NodeId = Id(id), Accessories = combiAccessories[i].Split(',').Select(a => accessories[Id(a)]).ToList() };
                if (Id(combiLdcs[i]) > 0)
                    combi.ModifiedLdcs.Add(new ModifiedLdc { UsedInArticle = article, AccessoryCombi = combi, ModifiedLdcFileId = Id(combiLdcs[i]) });
                article.AccessoryCombis.Add(combi);
            }

            Articles[article.NodeId] = article;
        }
    }
}
