/*
 * Contract for exporting an article's data sheet, optionally with a flux value and absolute
 * conversion.
 */
using Dial.PlugInComponents.Model;

namespace PremiumPlugInTemplate.Repository
{
    public interface IDataSheetRepository
    {
        void ExportDataSheet(Article article);
        void ExportDataSheet(Article article, double flux, bool convertToAbsolute);
    }
}
