// Replacement for the maker's catalogue model library (namespace Structure), called members only:
// a full luminaire with its language-dependent texts and its geometry tree. The top combinations
// hold the light emitting (photometric) geometry first; their nested combinations hold the
// equipment and its lamp, and optional combinations hold the equipments to choose from.
using System.Collections.Generic;
using System.Linq;
using Force.DeepCloner;

namespace Structure
{
    public class Article
    {
        public int ID { get; set; }
        /// <summary>The manufacturer's name, and the language the luminaire was read for.</summary>
        public string Manufacturer { get; set; }
        public int LanguageId { get; set; }
        /// <summary>The luminaire body geometry first.</summary>
        public List<Geometry> Geometries { get; set; } = new List<Geometry>();
        public List<GeometryCombi> GeometryCombis { get; set; } = new List<GeometryCombi>();
        /// <summary>Texts per language id; language 0 holds the default texts.</summary>
        public Dictionary<int, string> Names { get; set; } = new Dictionary<int, string>();
        public Dictionary<int, string> Numbers { get; set; } = new Dictionary<int, string>();
        public Dictionary<int, string> Descriptions { get; set; } = new Dictionary<int, string>();

        public string GetName(int langId) => Text(Names, langId);
        public string GetNumber(int langId) => Text(Numbers, langId);
        public string GetDescription(int langId) => Text(Descriptions, langId);
        public void SetName(int langId, string name) => Names[langId] = name;
        public void SetNumber(int langId, string number) => Numbers[langId] = number;
        public void SetDescription(int langId, string description) => Descriptions[langId] = description;

        /// <summary>The language's text, else the default text of language 0.</summary>
        internal static string Text(Dictionary<int, string> texts, int langId)
        {
            return texts.TryGetValue(langId, out var text) || texts.TryGetValue(0, out text) ? text : string.Empty;
        }

        public object Clone() => this.DeepClone();

        /// <summary>Every geometry of the tree, optional alternatives included.</summary>
        public IEnumerable<Geometry> AllGeometries() => GeometryCombis.SelectMany(c => c.AllGeometries());

        public List<LampGeometry> GetLamps() => AllGeometries().OfType<LampGeometry>().ToList();
        public List<Equipment> GetEquipments() => AllGeometries().OfType<Equipment>().ToList();
    }

    public class GeometryCombi
    {
        public int ID { get; set; }
        public int SortNo { get; set; }
        public List<Geometry> Geometries { get; set; } = new List<Geometry>();
        public List<GeometryCombi> GeometryCombis { get; set; } = new List<GeometryCombi>();
        public List<GeometryCombiOptional> GeometryCombiOptionals { get; set; } = new List<GeometryCombiOptional>();

        public IEnumerable<Geometry> AllGeometries() => Geometries
            .Concat(GeometryCombis.SelectMany(c => c.AllGeometries()))
            .Concat(GeometryCombiOptionals.SelectMany(o => o.GeometryCombis).SelectMany(c => c.AllGeometries()));
    }

    public class GeometryCombiOptional
    {
        public List<GeometryCombi> GeometryCombis { get; set; } = new List<GeometryCombi>();
    }

    public class Geometry
    {
        public int ID { get; set; }
        /// <summary>Sizes in metres.</summary>
        public double SizeX { get; set; }
        public double SizeY { get; set; }
        public double SizeZ { get; set; }
        public GeometryModification ModZ { get; set; } = new GeometryModification();
        public List<File> Files { get; set; } = new List<File>();
    }

    /// <summary>A shift of a geometry along one axis, in metres.</summary>
    public class GeometryModification
    {
        public double Displacement { get; set; }
    }

    /// <summary>A light emitting object; its light distribution is its first file.</summary>
    public class PhotometricGeometry : Geometry
    {
        public File LDC
        {
            get => Files.FirstOrDefault();
            set
            {
                if (Files.Count == 0) Files.Add(value);
                else Files[0] = value;
            }
        }
    }

    public class LampGeometry : Geometry
    {
        public LampData LampData { get; set; } = new LampData();
    }

    public class LampData
    {
        public double Flux { get; set; }
        public double Power { get; set; }
    }

    public class Equipment : Geometry
    {
        public double TotalLoad { get; set; }
    }
}
