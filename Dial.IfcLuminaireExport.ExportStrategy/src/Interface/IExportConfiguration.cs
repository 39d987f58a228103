/*
 * Declares the read-write export settings contract that ExportConfiguration implements; the
 * interface itself sets no defaults.
 */
namespace Dial.IfcLuminaireExport.ExportStrategy.Interface
{
    public interface IExportConfiguration
    {
        bool VisualizeLeos { get; set; }
        bool ExportWithBoundingBox { get; set; }
        bool ExportWith3DModel { get; set; }
        int ExportLanguageId { get; set; }
    }
}
