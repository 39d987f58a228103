/*
 * Contract for checking whether an article carries a website link, and for opening that link.
 */
using Dial.PlugInComponents.Model;

namespace PremiumPlugInTemplate.Controller
{
    public interface IWebsiteLinkController
    {
        void OpenArticleOnWebsite(Article article);

        bool WebsiteLinkAvailable(Article article);

    }
}
