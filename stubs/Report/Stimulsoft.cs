// Plain stand-in for the Stimulsoft report engine, called members only. It is not the engine: the
// template it loads is a text with one line per PDF line, where {DataSource.Column} stands for
// the value of that column in the first row of a registered data source. ExportDocument writes
// those lines as a one-page PDF. No licence key is valid for it, so every PDF it writes carries an
// "unlicensed" line.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Export;

namespace Stimulsoft.Base
{
    public static class StiLicense
    {
        public static string Key { get; set; }
    }

    public static class StiJsonToDataSetConverter
    {
        /// <summary>A JSON object of arrays of flat objects as a DataSet of one table per array.</summary>
        public static DataSet GetDataSet(string json) => JsonConvert.DeserializeObject<DataSet>(json);
    }
}

namespace Stimulsoft.Report.Dictionary
{
    public class StiDictionary
    {
        internal readonly Dictionary<string, DataSet> Registered = new Dictionary<string, DataSet>();
        public List<object> Databases { get; } = new List<object>();
        public List<object> DataSources { get; } = new List<object>();

        /// <summary>Makes each registered data set's tables data sources.</summary>
        public void Synchronize()
        {
            DataSources.Clear();
            DataSources.AddRange(Registered.Values.SelectMany(set => set.Tables.Cast<DataTable>()));
        }
    }
}

namespace Stimulsoft.Report.Export
{
    public class StiPdfExportSettings
    {
        public bool EmbeddedFonts { get; set; }
        public bool UseUnicode { get; set; }
        public float ImageResolution { get; set; }
        public float ImageQuality { get; set; }
    }
}

namespace Stimulsoft.Report
{
    public enum StiExportFormat
    {
        Pdf
    }

    public class StiReport
    {
        public const string UnlicensedLine = "Unlicensed report engine stand-in: no licence key is valid.";
        private string _template = string.Empty;
        private List<string> _lines = new List<string>();

        public StiDictionary Dictionary { get; } = new StiDictionary();

        public void Load(byte[] template)
        {
            _template = Encoding.UTF8.GetString(template ?? new byte[0]);
        }

        public void RegData(string name, DataSet data)
        {
            Dictionary.Registered[name] = data;
        }

        public void Compile()
        {
        }

        /// <summary>Fills the template's placeholders from the first row of the data sources.</summary>
        public void Render()
        {
            var tables = Dictionary.DataSources.OfType<DataTable>().ToList();
            _lines = _template.Replace("\r", "").Split('\n').Select(line => Regex.Replace(line, @"\{(\w+)\.(\w+)\}", m =>
            {
                var table = tables.FirstOrDefault(t => t.TableName == m.Groups[1].Value);
                return table == null || table.Rows.Count == 0 || !table.Columns.Contains(m.Groups[2].Value)
                    ? string.Empty : Convert.ToString(table.Rows[0][m.Groups[2].Value]);
            })).ToList();
        }

        public void ExportDocument(StiExportFormat format, string path, StiPdfExportSettings settings)
        {
            File.WriteAllBytes(path, Pdf(new[] { UnlicensedLine, string.Empty }.Concat(_lines).ToList()));
        }

        /// <summary>A one-page PDF of the lines in Helvetica, Latin-1 characters only.</summary>
        private static byte[] Pdf(List<string> lines)
        {
            string Escape(string text) => new string(text.Select(c => c > 255 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var content = "BT /F1 10 Tf 50 800 Td 14 TL\n" + string.Concat(lines.Take(55).Select(l => $"({Escape(l)}) Tj T*\n")) + "ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Length {content.Length} >>\nstream\n{content}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.GetEncoding("ISO-8859-1").GetBytes(pdf.ToString());
        }
    }
}
