// Small photometry core shared by the replacements of the maker's photometry libraries
// (LuminaireDataTools, UnifiedLuminaireData, Dial.PhotometrySuite): reads EULUMDAT (LDT) and
// IES LM-63, writes LDT, and draws a plain polar curve of the C0-C180 and C90-C270 planes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Stubs.Photometry
{
    public class LightDistribution
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public string Company = "", MeasurementReport = "", LuminaireName = "", LuminaireNumber = "", FileName = "", DateUser = "";
        public int Ityp = 1, Isym;
        public double LengthMm, WidthMm, HeightMm, DownwardFluxFraction = 100, LightOutputRatio = 100, ConversionFactor = 1;
        /// <summary>Negative for absolute photometry, as EULUMDAT marks it.</summary>
        public int LampCount = 1;
        public string LampType = "";
        public double LampFlux = 1000, ColorTemperature, ColorRendering, Watts;
        /// <summary>All C planes of the distribution, and the gamma angles.</summary>
        public double[] CAngles = new double[0], GAngles = new double[0];
        /// <summary>Luminous intensities in cd/klm, per stored C plane, per gamma angle.</summary>
        public double[][] Intensities = new double[0][];

        public bool IsAbsolute => LampCount < 0;

        /// <summary>Reads LDT or IES content, telling them apart by the IES keywords.</summary>
        public static LightDistribution Read(byte[] content)
        {
            var text = Encoding.GetEncoding("ISO-8859-1").GetString(content);
            var lines = text.Replace("\r", "").Split('\n');
            if (lines[0].TrimStart().StartsWith("IESNA", StringComparison.OrdinalIgnoreCase) || text.Contains("TILT="))
                return ReadIes(lines);
            return ReadLdt(lines);
        }

        /// <summary>Index of the first stored C plane and their count, from the symmetry.</summary>
        private static void StoredPlanes(int isym, int mc, out int first, out int count)
        {
            first = isym == 3 ? mc / 4 : 0;
            count = isym == 0 ? mc : isym == 1 ? 1 : isym == 4 ? mc / 4 + 1 : mc / 2 + 1;
        }

        private static LightDistribution ReadLdt(string[] lines)
        {
            var at = 0;
            string Next() => lines[at++].Trim();
            double Number() => double.Parse(Next().Replace(',', '.'), Invariant);

            var ldt = new LightDistribution { Company = Next(), Ityp = (int)Number(), Isym = (int)Number() };
            var mc = (int)Number();
            Number();
            var ng = (int)Number();
            Number();
            ldt.MeasurementReport = Next();
            ldt.LuminaireName = Next();
            ldt.LuminaireNumber = Next();
            ldt.FileName = Next();
            ldt.DateUser = Next();
            ldt.LengthMm = Number();
            ldt.WidthMm = Number();
            ldt.HeightMm = Number();
            // The six numbers skipped here are, in EULUMDAT, the luminous area's length and width
            // and its heights in the C0, C90, C180 and C270 planes; this reader drops them, so a
            // distribution read and then written by ToLdt does not keep them.
            for (var i = 0; i < 6; i++) Number();
            ldt.DownwardFluxFraction = Number();
            ldt.LightOutputRatio = Number();
            ldt.ConversionFactor = Number();
            Number();
            var sets = (int)Number();
            ldt.LampCount = (int)Number();
            ldt.LampType = Next();
            ldt.LampFlux = Number();
            ldt.ColorTemperature = ParseOrZero(Next());
            ldt.ColorRendering = ParseOrZero(Next());
            ldt.Watts = Number();
            at += (sets - 1) * 6 + 10;
            ldt.CAngles = Enumerable.Range(0, mc).Select(_ => Number()).ToArray();
            ldt.GAngles = Enumerable.Range(0, ng).Select(_ => Number()).ToArray();
            StoredPlanes(ldt.Isym, mc, out _, out var count);
            ldt.Intensities = Enumerable.Range(0, count).Select(_ => Enumerable.Range(0, ng).Select(__ => Number()).ToArray()).ToArray();
            return ldt;
        }

        private static double ParseOrZero(string text)
        {
            return double.TryParse(text.Replace(',', '.'), NumberStyles.Float, Invariant, out var value) ? value : 0;
        }

        private static LightDistribution ReadIes(string[] lines)
        {
            var ies = new LightDistribution();
            var keywords = new Dictionary<string, string>();
            var at = 0;
            for (; at < lines.Length && !lines[at].StartsWith("TILT=", StringComparison.OrdinalIgnoreCase); at++)
            {
                var line = lines[at].Trim();
                if (!line.StartsWith("[")) continue;
                var end = line.IndexOf(']');
                keywords[line.Substring(1, end - 1).ToUpperInvariant()] = line.Substring(end + 1).Trim();
            }
            if (at == lines.Length)
                throw new InvalidDataException("IES content without TILT line");

            var numbers = new Queue<double>(string.Join(" ", lines.Skip(at + 1)).Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => double.Parse(n, Invariant)));
            if (lines[at].Trim().ToUpperInvariant() == "TILT=INCLUDE")
            {
                numbers.Dequeue();
                var tiltAngles = (int)numbers.Dequeue();
                for (var i = 0; i < tiltAngles * 2; i++) numbers.Dequeue();
            }

            string Keyword(string key) => keywords.TryGetValue(key, out var value) ? value : "";
            ies.Company = Keyword("MANUFAC");
            ies.MeasurementReport = Keyword("TEST");
            ies.LuminaireName = Keyword("LUMINAIRE");
            ies.LuminaireNumber = Keyword("LUMCAT");
            ies.DateUser = Keyword("DATE");
            ies.LampType = Keyword("LAMP");

            var lamps = (int)numbers.Dequeue();
            var lumensPerLamp = numbers.Dequeue();
            var multiplier = numbers.Dequeue();
            var nv = (int)numbers.Dequeue();
            var nh = (int)numbers.Dequeue();
            // The IES photometric type is read and dropped, so every file is taken as type C
            // photometry, with its horizontal angles used as C planes, while LM-63 also defines
            // types A and B.
            numbers.Dequeue();
            var toMm = numbers.Dequeue() == 1 ? 304.8 : 1000;
            ies.WidthMm = Math.Abs(numbers.Dequeue()) * toMm;
            ies.LengthMm = Math.Abs(numbers.Dequeue()) * toMm;
            ies.HeightMm = Math.Abs(numbers.Dequeue()) * toMm;
            numbers.Dequeue();
            numbers.Dequeue();
            ies.Watts = numbers.Dequeue();
            ies.GAngles = Enumerable.Range(0, nv).Select(_ => numbers.Dequeue()).ToArray();
            var horizontal = Enumerable.Range(0, nh).Select(_ => numbers.Dequeue()).ToArray();
            var candelas = Enumerable.Range(0, nh).Select(_ => Enumerable.Range(0, nv).Select(__ => numbers.Dequeue() * multiplier).ToArray()).ToArray();

            ies.LampCount = lumensPerLamp < 0 ? -lamps : lamps;
            ies.LampFlux = lumensPerLamp < 0 ? 1000 : lamps * lumensPerLamp;
            ies.Intensities = candelas.Select(plane => plane.Select(cd => cd * 1000 / ies.LampFlux).ToArray()).ToArray();

            var last = horizontal.Last();
            if (nh == 1)
            {
                ies.Isym = 1;
                ies.CAngles = new[] { 0d };
            }
            else
            {
                var step = horizontal[1] - horizontal[0];
                ies.Isym = last <= 90 ? 4 : last <= 180 ? 2 : 0;
                var planes = ies.Isym == 4 ? (nh - 1) * 4 : ies.Isym == 2 ? (nh - 1) * 2 : last >= 360 ? nh - 1 : nh;
                ies.CAngles = Enumerable.Range(0, planes).Select(i => i * step).ToArray();
                if (ies.Isym == 0)
                    ies.Intensities = ies.Intensities.Take(planes).ToArray();
            }
            return ies;
        }

        /// <summary>Writes the distribution as an EULUMDAT text with one standard set of lamps.</summary>
        public string ToLdt()
        {
            var text = new StringBuilder();
            void Line(object value) => text.Append(Convert.ToString(value, Invariant)).Append("\r\n");
            string Number(double value) => value.ToString("0.###", Invariant);

            Line(Company);
            Line(Ityp);
            Line(Isym);
            Line(CAngles.Length);
            Line(Number(CAngles.Length > 1 ? CAngles[1] - CAngles[0] : 0));
            Line(GAngles.Length);
            Line(Number(GAngles.Length > 1 ? GAngles[1] - GAngles[0] : 0));
            Line(MeasurementReport);
            Line(LuminaireName);
            Line(LuminaireNumber);
            Line(FileName);
            Line(DateUser);
            // EULUMDAT keeps the luminous area apart from the luminaire's size; this writer gives
            // the luminous area the luminaire's length and width and writes 0 for all four of its
            // heights.
            foreach (var size in new[] { LengthMm, WidthMm, HeightMm, LengthMm, WidthMm, 0, 0, 0, 0 })
                Line(Number(size));
            Line(Number(DownwardFluxFraction));
            Line(Number(LightOutputRatio));
            Line(Number(ConversionFactor));
            Line(0);
            Line(1);
            Line(LampCount);
            Line(LampType);
            Line(Number(LampFlux));
            Line(Number(ColorTemperature));
            Line(Number(ColorRendering));
            Line(Number(Watts));
            // EULUMDAT defines these ten lines as the direct ratios for its standard room indices;
            // this writer always sets them to 0 and does not work them out from the intensities.
            for (var i = 0; i < 10; i++) Line(0);
            foreach (var angle in CAngles.Concat(GAngles))
                Line(Number(angle));
            foreach (var value in Intensities.SelectMany(plane => plane))
                Line(Number(value));
            return text.ToString();
        }

        /// <summary>Intensities in cd/klm of the C plane nearest to the angle, through the symmetry.</summary>
        public double[] Plane(double c)
        {
            c = ((c % 360) + 360) % 360;
            if (Isym == 2 && c > 180) c = 360 - c;
            if (Isym == 3) c = c < 90 ? 180 - c : c > 270 ? 540 - c : c;
            if (Isym == 4) { c %= 180; if (c > 90) c = 180 - c; }
            StoredPlanes(Isym, CAngles.Length, out var first, out var count);
            var nearest = Enumerable.Range(0, Math.Min(count, Intensities.Length))
                .OrderBy(i => Math.Abs(CAngles.Length == 0 ? 0 : CAngles[Math.Min(first + i, CAngles.Length - 1)] - c)).First();
            return Intensities[nearest];
        }

        /// <summary>The polar diagram of PolarDiagram as JPEG bytes.</summary>
        public byte[] PolarDiagramJpeg(int width, int height)
        {
            using (var bitmap = PolarDiagram(width, height, 1, IsAbsolute ? "cd" : "cd/klm"))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A plain polar diagram: C0-C180 solid, C90-C270 dashed, nadir at the bottom, the
        /// intensities multiplied by the scale and the largest written in the unit.
        /// </summary>
        public Bitmap PolarDiagram(int width, int height, double scale, string unit)
        {
            var bitmap = new Bitmap(Math.Max(width, 32), Math.Max(height, 32));
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.Clear(Color.White);
                var centre = new PointF(bitmap.Width / 2f, bitmap.Height / 2f);
                var radius = Math.Min(bitmap.Width, bitmap.Height) / 2f - 4;
                var max = Intensities.SelectMany(p => p).DefaultIfEmpty(0).Max();
                using (var grid = new Pen(Color.LightGray))
                {
                    for (var ring = 1; ring <= 4; ring++)
                        graphics.DrawEllipse(grid, centre.X - radius * ring / 4, centre.Y - radius * ring / 4, radius * ring / 2, radius * ring / 2);
                    graphics.DrawLine(grid, centre.X - radius, centre.Y, centre.X + radius, centre.Y);
                    graphics.DrawLine(grid, centre.X, centre.Y - radius, centre.X, centre.Y + radius);
                }
                if (max > 0)
                {
                    using (var solid = new Pen(Color.Red, 2))
                    using (var dashed = new Pen(Color.Blue, 2) { DashStyle = DashStyle.Dash })
                    {
                        DrawCurve(graphics, solid, centre, radius / max, Plane(0), Plane(180));
                        DrawCurve(graphics, dashed, centre, radius / max, Plane(90), Plane(270));
                    }
                }
                using (var font = new Font(FontFamily.GenericSansSerif, 8))
                    graphics.DrawString($"{max * scale:0} {unit}", font, Brushes.Black, 2, 2);
            }
            return bitmap;
        }

        private void DrawCurve(Graphics graphics, Pen pen, PointF centre, double scale, double[] left, double[] right)
        {
            var points = new List<PointF>();
            PointF At(double gamma, double value, int side) => new PointF(
                (float)(centre.X + side * Math.Sin(gamma * Math.PI / 180) * value * scale),
                (float)(centre.Y + Math.Cos(gamma * Math.PI / 180) * value * scale));
            for (var i = GAngles.Length - 1; i >= 0; i--) points.Add(At(GAngles[i], left[i], -1));
            for (var i = 0; i < GAngles.Length; i++) points.Add(At(GAngles[i], right[i], 1));
            if (points.Count > 1)
                graphics.DrawLines(pen, points.ToArray());
        }
    }
}
