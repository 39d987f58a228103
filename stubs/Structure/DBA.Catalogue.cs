// Replacement for the maker's catalogue database access (Structure.DBA): the catalogue reads that
// part 004 calls, on the schema of stubs/Catalogue/SampleCatalogue.sql.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Structure
{
    public partial class DBA
    {
        private static Dictionary<string, object> Parameters(params object[] namesAndValues)
        {
            var parameters = new Dictionary<string, object>();
            for (var i = 0; i < namesAndValues.Length; i += 2)
                parameters[(string)namesAndValues[i]] = namesAndValues[i + 1];
            return parameters;
        }

        private IEnumerable<DataRow> Rows(string sql, params object[] namesAndValues)
        {
            return ExecuteQuery(sql, Parameters(namesAndValues)).Rows.Cast<DataRow>();
        }

        private static double Number(object value) => value is DBNull ? 0 : Convert.ToDouble(value);

        public File GetFile(int id, bool withContent) => ReadFile(id, withContent, false);

        /// <summary>This replacement reads without a cache, whatever useCache says.</summary>
        public File GetFile(int id, bool withContent, bool useCache) => ReadFile(id, withContent, false);

        /// <summary>The reduced picture of a picture file; the full one where none is stored.</summary>
        public File GetReducedImageFile(int id, bool withContent, bool useCache) => ReadFile(id, withContent, true);

        /// <summary>The file, with its content when asked; null when the catalogue has none of that id.</summary>
        private File ReadFile(int id, bool withContent, bool reduced)
        {
            var row = Rows("SELECT Id, FileContentId, FileName, NodeSubType, " + (reduced ? "COALESCE(ReducedContent, Content)" : "Content") + " FROM File WHERE Id = @id", "@id", id).FirstOrDefault();
            if (row == null)
                return null;
            return new File
            {
                ID = Convert.ToInt32(row[0]), FileContentID = Convert.ToInt32(row[1]), FileName = (string)row[2], NodeSubType = Convert.ToInt32(row[3]),
                BinaryContent = withContent && !(row[4] is DBNull) ? (byte[])row[4] : null
            };
        }

        public List<ManufacturerInfo> GetManufacturerInfoList(bool useCache)
        {
            return Rows("SELECT Name, Website, Picture FROM ManufacturerInfo ORDER BY Id").Select(r => new ManufacturerInfo
            {
                Name = (string)r[0], Website = r[1] as string,
                Pictures = r[2] is DBNull ? new List<File>() : new List<File> { GetFile(Convert.ToInt32(r[2]), true) }.Where(f => f != null).ToList()
            }).ToList();
        }

        public Article GetLuminaireUsingFileCache(int nodeId) => GetLuminaireUsingFileCache(nodeId, 0);

        /// <summary>
        /// The full luminaire: its texts in every language, its body and the tree of its light
        /// emitting objects with their photometries and equipments. An equipment to choose from a
        /// light emitting object with several stands in an optional combination; a single one is fixed.
        /// </summary>
        public Article GetLuminaireUsingFileCache(int nodeId, int langId)
        {
            var row = Rows("SELECT Length, Width, Height FROM Article WHERE Id = @id", "@id", nodeId).FirstOrDefault();
            if (row == null)
                return null;
            var article = new Article
            {
                ID = nodeId, LanguageId = langId, Manufacturer = Rows("SELECT Name FROM ManufacturerInfo ORDER BY Id LIMIT 1").FirstOrDefault()?[0] as string,
                Geometries = { new Geometry { ID = nodeId, SizeY = Number(row[0]), SizeX = Number(row[1]), SizeZ = Number(row[2]) } }
            };
            foreach (var text in Rows("SELECT LanguageId, InformationType, Content FROM ArticleInformation WHERE ArticleId = @id", "@id", nodeId))
            {
                var texts = new[] { article.Names, article.Numbers, article.Descriptions }[Convert.ToInt32(text[1])];
                texts[Convert.ToInt32(text[0])] = (string)text[2];
            }

            foreach (var leo in Rows("SELECT Id, Ldc, SizeX, SizeY, SizeZ, PositionZ FROM Leo WHERE ArticleId = @id ORDER BY Id", "@id", nodeId))
            {
                var photometry = new PhotometricGeometry
                {
                    ID = Convert.ToInt32(leo[0]), SizeX = Number(leo[2]), SizeY = Number(leo[3]), SizeZ = Number(leo[4]),
                    ModZ = { Displacement = Number(leo[5]) }
                };
                var ldc = leo[1] is DBNull ? null : GetFile(Convert.ToInt32(leo[1]), true);
                if (ldc != null)
                    photometry.Files.Add(ldc);

                var equipments = Rows("SELECT e.Id, e.SortNo, e.TotalLoad, l.Id AS LampId, l.Flux * e.LampCount, l.Power * e.LampCount FROM Equipment e JOIN Lamp l ON l.Id = e.LampId WHERE e.LeoId = @leo ORDER BY e.SortNo",
                    "@leo", photometry.ID).Select(e => new GeometryCombi
                {
                    ID = Convert.ToInt32(e[0]), SortNo = Convert.ToInt32(e[1]),
                    Geometries =
                    {
                        new Equipment { ID = Convert.ToInt32(e[0]), TotalLoad = Number(e[2]) },
                        new LampGeometry { ID = Convert.ToInt32(e[3]), LampData = { Flux = Number(e[4]), Power = Number(e[5]) } }
                    }
                }).ToList();

                var combi = new GeometryCombi { ID = photometry.ID, Geometries = { photometry } };
                if (equipments.Count > 1)
                    combi.GeometryCombiOptionals.Add(new GeometryCombiOptional { GeometryCombis = equipments });
                else
                    combi.GeometryCombis.AddRange(equipments);
                article.GeometryCombis.Add(combi);
            }
            return article;
        }

        /// <summary>The modification of the article by the accessory combination, 0 when there is none.</summary>
        public int GetModificationNodeId(int articleId, int accessoryCombiId)
        {
            var row = Rows("SELECT Id FROM Modification WHERE ArticleId = @article AND CombiId = @combi", "@article", articleId, "@combi", accessoryCombiId).FirstOrDefault();
            return row == null ? 0 : Convert.ToInt32(row[0]);
        }

        public Modification GetModification(int id)
        {
            var row = Rows("SELECT ReferenceNodeId FROM Modification WHERE Id = @id", "@id", id).FirstOrDefault();
            if (row == null)
                return null;
            var modification = new Modification { ID = id, ReferenceNodeId = Convert.ToInt32(row[0]) };
            modification.Files.AddRange(Rows("SELECT FileId FROM ModificationFile WHERE ModificationId = @id", "@id", id).Select(f => GetFile(Convert.ToInt32(f[0]), true)));
            foreach (var info in Rows("SELECT InformationType, LanguageId, Content FROM ModificationInformation WHERE ModificationId = @id", "@id", id))
            {
                var type = Convert.ToInt32(info[0]);
                var langDepInfo = modification.LangDepInfos.FirstOrDefault(i => i.InformationTypeID == type);
                if (langDepInfo == null)
                    modification.LangDepInfos.Add(langDepInfo = new LangDepInfo { InformationTypeID = type });
                langDepInfo.Contents[Convert.ToInt32(info[1])] = (string)info[2];
            }
            return modification;
        }

        /// <summary>The member modifications of a combined modification (ReferenceNodeId -1).</summary>
        public ModificationCombi GetModificationCombi(int id)
        {
            return new ModificationCombi
            {
                Modifications = Rows("SELECT ModificationId FROM ModificationMember WHERE CombiModificationId = @id ORDER BY ModificationId", "@id", id)
                    .Select(m => GetModification(Convert.ToInt32(m[0]))).ToList()
            };
        }
    }
}
