/*
 * Holds export settings as plain read-write properties behind IExportConfiguration.
 */
using Dial.IfcLuminaireExport.ExportStrategy.Interface;

namespace Dial.IfcLuminaireExport.ExportStrategy.Implementation
{
    public class ExportConfiguration:IExportConfiguration
    {
        public bool VisualizeLeos { get; set; }
        public bool ExportWithBoundingBox { get; set; }
        public bool ExportWith3DModel { get; set; }
        public int ExportLanguageId { get; set; }

        /// <summary>
        /// Every flag starts true and the language id starts at 0; nothing is validated, so callers
        /// may set any value afterwards.
        /// </summary>
        public ExportConfiguration()
        {
            VisualizeLeos = true;
            ExportWithBoundingBox = true;
            ExportWith3DModel = true;
            ExportLanguageId = 0;
        }
    }
}
