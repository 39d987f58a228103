/*
 * Contract for loading the pictures of one article.
 */
using Dial.PlugInComponents.Model;

namespace PremiumPlugInTemplate.ViewModel
{
    public interface IPictureViewerViewModel
    {
        void LoadArticlePictures(Article article);
    }
}
