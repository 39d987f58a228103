// Replacement for the maker's LuminaireDataTools library (reading luminaire files and drawing
// their light distribution), called members only, on the small photometry core of this folder.
using Stubs.Photometry;

namespace Dial.Dialux.LuminaireData.LuminaireDataTools
{
    /// <summary>A light distribution read from an LDT or IES file.</summary>
    public class Eulumdat2Impl
    {
        public LightDistribution Distribution { get; set; }
    }

    public static class LuminaireFileReader
    {
        public static void LoadLuminaireStream(byte[] content, Eulumdat2Impl target)
        {
            target.Distribution = LightDistribution.Read(content);
        }
    }

    public class PolarLdcSettings
    {
        public int Width { get; set; } = 300;
        public int Height { get; set; } = 300;
    }

    public static class LuminaireGraphicsCreator
    {
        /// <summary>The polar diagram as JPEG bytes.</summary>
        public static byte[] LoadPolarLdc(Eulumdat2Impl ldc, PolarLdcSettings settings)
        {
            return ldc.Distribution.PolarDiagramJpeg(settings.Width, settings.Height);
        }
    }
}

namespace Dial.PhotometryTools
{
    using Dial.Dialux.LuminaireData.LuminaireDataTools;

    public static class ImageSettings
    {
        public static PolarLdcSettings PolarLdcSettings { get; } = new PolarLdcSettings();
    }
}
