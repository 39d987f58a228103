// Replacement for the maker's photometry suite (Dial.PhotometrySuite: parser, relative-to-absolute
// conversion, LDT export, polar chart, Gfx), called members only, on the small photometry core of
// this folder.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Graphics.Public;
using Dial.PhotometrySuite.Import.Public;
using Stubs.Photometry;

namespace Dial.PhotometrySuite.Core.Public
{
    public interface IPhotometryData
    {
        bool IsAbsolutePhotometry { get; }
        void ConvertFromRelativeToAbsolute();
    }

    internal class PhotometryData : IPhotometryData
    {
        public PhotometryData(LightDistribution distribution)
        {
            Distribution = distribution;
        }

        public LightDistribution Distribution { get; }

        public bool IsAbsolutePhotometry => Distribution.IsAbsolute;

        /// <summary>Turns cd/klm of the lamp flux into candela: the lamp count turns negative, the flux 1000 lm.</summary>
        public void ConvertFromRelativeToAbsolute()
        {
            if (Distribution.IsAbsolute)
                return;
            var factor = Distribution.LampFlux / 1000;
            foreach (var plane in Distribution.Intensities)
                for (var i = 0; i < plane.Length; i++)
                    plane[i] *= factor;
            Distribution.LampCount = -System.Math.Abs(Distribution.LampCount);
            Distribution.LampFlux = 1000;
        }
    }
}

namespace Dial.PhotometrySuite.Import.Public
{
    public enum LorReturnMode
    {
        Smart
    }

    public interface IPhotometryParser
    {
        IPhotometryData Parse(Stream stream);
        IPhotometryData Parse(Stream stream, bool keepStreamOpen);
    }
}

namespace Dial.PhotometrySuite.Import
{
    public static class Module
    {
        public static IPhotometryParser CreatePhotometryParser() => new Parser();
        public static IPhotometryParser CreatePhotometryParser(LorReturnMode mode) => new Parser();

        /// <summary>Reads LDT or IES.</summary>
        private class Parser : IPhotometryParser
        {
            public IPhotometryData Parse(Stream stream) => Parse(stream, true);

            public IPhotometryData Parse(Stream stream, bool keepStreamOpen)
            {
                var content = new MemoryStream();
                stream.CopyTo(content);
                if (!keepStreamOpen)
                    stream.Dispose();
                return new PhotometryData(LightDistribution.Read(content.ToArray()));
            }
        }
    }
}

namespace Dial.PhotometrySuite.Export
{
    public interface ILdtExport
    {
        byte[] ExportAsByteArray(IPhotometryData data, Encoding encoding);
    }

    public static class Module
    {
        public static ILdtExport CreateLdtExport() => new LdtExport();

        private class LdtExport : ILdtExport
        {
            public byte[] ExportAsByteArray(IPhotometryData data, Encoding encoding) => encoding.GetBytes(((PhotometryData)data).Distribution.ToLdt());
        }
    }
}

namespace Dial.PhotometrySuite.Gfx.Factory
{
    public enum GfxFormat
    {
        Bmp
    }

    public static class GfxFactory
    {
        public static byte[] SaveToByteArray(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}

namespace Dial.PhotometrySuite.Graphics.Public
{
    using Dial.PhotometrySuite.Gfx.Factory;

    public interface IPolarLdcSettings
    {
        /// <summary>The flux to draw the intensities for, in lm; 0 keeps those of the file.</summary>
        double OtherFlux { get; set; }
    }

    public interface IPolarLdcChart
    {
        Image Create(GfxFormat format);
    }
}

namespace Dial.PhotometrySuite.Graphics
{
    using Dial.PhotometrySuite.Gfx.Factory;

    public static class Module
    {
        public static class ChartSettings
        {
            public static IPolarLdcSettings CreateForPolarLdc() => new PolarLdcSettings();
        }

        public static class Charts
        {
            public static IPolarLdcChart CreatePolarLdcChart(IPhotometryData data, IPolarLdcSettings settings) => new PolarLdcChart((PhotometryData)data, settings);
        }

        private class PolarLdcSettings : IPolarLdcSettings
        {
            public double OtherFlux { get; set; }
        }

        private class PolarLdcChart : IPolarLdcChart
        {
            private readonly PhotometryData _data;
            private readonly IPolarLdcSettings _settings;

            public PolarLdcChart(PhotometryData data, IPolarLdcSettings settings)
            {
                _data = data;
                _settings = settings;
            }

            public Image Create(GfxFormat format)
            {
                var distribution = _data.Distribution;
                var scale = _settings.OtherFlux > 0 ? _settings.OtherFlux / 1000 : 1;
                var unit = _settings.OtherFlux > 0 || distribution.IsAbsolute ? "cd" : "cd/klm";
                return distribution.PolarDiagram(600, 600, scale, unit);
            }
        }
    }
}
