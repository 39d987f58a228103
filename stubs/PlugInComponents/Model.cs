// Replacement for the maker's catalogue search model (Dial.PlugInComponents.Model), called members
// only: the articles of a catalogue with their lamps, equipments, light emitting objects, groups,
// regions, design criteria and accessories, as ArticleStructureGenerator builds them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Dial.PlugInComponents.Model
{
    public class Article
    {
        public int NodeId { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string DescriptionText { get; set; }
        /// <summary>File ids of the picture and of the first light distribution.</summary>
        public int Picture { get; set; }
        public int Ldc { get; set; }
        public int SortNo { get; set; }
        public double Flux { get; set; }
        public double TotalFlux { get; set; }
        public double Power { get; set; }
        /// <summary>Sizes in metres.</summary>
        public double Length { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Diameter { get; set; }
        public string ProductTypeName { get; set; }
        public string IkRating { get; set; }
        public string MountingType { get; set; }
        public List<Mounting> MountingTypes { get; set; } = new List<Mounting>();
        public List<DcItem> DCMountingPlace { get; set; } = new List<DcItem>();
        public List<DcItem> DCMountingType { get; set; } = new List<DcItem>();
        public List<DcItem> DCAdjustability { get; set; } = new List<DcItem>();
        public List<DcItem> DCShape { get; set; } = new List<DcItem>();
        public List<DcItem> DCProtection { get; set; } = new List<DcItem>();
        public List<DcItem> DCControlable { get; set; } = new List<DcItem>();
        public List<DcItem> DCLightDistribution { get; set; } = new List<DcItem>();
        public Dictionary<string, string> AdditionalInfos { get; set; } = new Dictionary<string, string>();
        /// <summary>The article's elements by group key (Group1, Group2, ...).</summary>
        public ConcurrentDictionary<string, Group> Groups { get; set; } = new ConcurrentDictionary<string, Group>();
        public List<Region> Regions { get; set; } = new List<Region>();
        public List<Lamp> Lamps { get; set; } = new List<Lamp>();
        public List<Equipment> Equipments { get; set; } = new List<Equipment>();
        public List<Leo> Leos { get; set; } = new List<Leo>();
        public int NrLeos => Leos.Count;
        /// <summary>Light output ratio of each light emitting object, 0 to 1.</summary>
        public List<double> Lor { get; set; } = new List<double>();
        public List<Accessory> Accessories { get; set; } = new List<Accessory>();
        public List<AccessoryCombi> AccessoryCombis { get; set; } = new List<AccessoryCombi>();
    }

    public class Group
    {
        public string Key { get; set; }
        /// <summary>Elements by their node id as text.</summary>
        public ConcurrentDictionary<string, GroupElement> Elements { get; set; } = new ConcurrentDictionary<string, GroupElement>();
    }

    public class GroupElement
    {
        public int NodeId { get; set; }
        public string Name { get; set; }
        public int SortNo { get; set; }
        public int Picture { get; set; }
        public List<Article> UsedInArticles { get; set; } = new List<Article>();
    }

    public class Region
    {
        public int NodeId { get; set; }
        public string Name { get; set; }
        public List<Article> UsedInArticles { get; set; } = new List<Article>();
    }

    public class Lamp
    {
        public int NodeId { get; set; }
        public string Name { get; set; }
        public double Flux { get; set; }
        public double Power { get; set; }
        public string ColorTemperature { get; set; }
        public int ColorIndex { get; set; }
        public string DCLampType { get; set; }
        public string Socket { get; set; }
        public string Color { get; set; }
        public List<Article> UsedInArticles { get; set; } = new List<Article>();
    }

    public class Equipment
    {
        public int NodeId { get; set; }
        public List<Lamp> Lamps { get; set; } = new List<Lamp>();
        /// <summary>For example ("2 x 20 W", 40).</summary>
        public Tuple<string, double> NrLampsAndPower { get; set; }
        public double TotalLoad { get; set; }
    }

    /// <summary>A light emitting object of an article; sizes in metres.</summary>
    public class Leo
    {
        public int NodeId { get; set; }
        public int Ldc { get; set; }
        public double Lor { get; set; }
        public double SizeX { get; set; }
        public double SizeY { get; set; }
        public double SizeZ { get; set; }
        public Article UsedInArticle { get; set; }
    }

    public class DcItem
    {
        public string Value { get; set; }
    }

    public class Mounting
    {
        public string MountingType { get; set; }
    }

    public class Accessory
    {
        public int NodeId { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public int Picture { get; set; }
        public string AccessoryType { get; set; }
        /// <summary>The share of the strip's flux that passes the accessory.</summary>
        public double FluxCorrectionFactor { get; set; }
        public Dictionary<string, string> AdditionalInfos { get; set; } = new Dictionary<string, string>();
    }

    public class AccessoryCombi
    {
        public int NodeId { get; set; }
        public List<Accessory> Accessories { get; set; } = new List<Accessory>();
        public List<ModifiedLdc> ModifiedLdcs { get; set; } = new List<ModifiedLdc>();
    }

    /// <summary>The light distribution of an article with an accessory combination.</summary>
    public class ModifiedLdc
    {
        public Article UsedInArticle { get; set; }
        public AccessoryCombi AccessoryCombi { get; set; }
        public int ModifiedLdcFileId { get; set; }
    }
}
