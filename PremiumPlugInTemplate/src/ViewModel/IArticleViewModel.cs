/*
 * Contract for showing an article, optionally with a preselected equipment id.
 */
using Dial.PlugInComponents.Model;

namespace PremiumPlugInTemplate.ViewModel
{
    public interface IArticleViewModel
    {
        void ShowArticle(Article article);
        void ShowArticle(Article article, int selectedEquipmentId);
    }
}
