/*
 * Opens an article's web page from the link stored under a fixed AdditionalInfos key, and reports
 * whether such a link exists.
 */
using Dial.PlugInComponents.Model;
using System.Diagnostics;

namespace PremiumPlugInTemplate.Controller
{
    class WebsiteLinkController : IWebsiteLinkController
    {
        private string _additionalInfoKey = "AdditionalText3";

        public void OpenArticleOnWebsite(Article article)
        { 
                if (article.AdditionalInfos.ContainsKey(_additionalInfoKey))
                {
                    var link = article.AdditionalInfos[_additionalInfoKey];
                    try
                    {
                        // Any failure to start the link is swallowed, so the caller is never told.
                        Process.Start(new ProcessStartInfo(link));

                    }
                    catch
                    {
                        // ignored
                    }
                }
            
        }

        public bool WebsiteLinkAvailable(Article article)
        {
            // Checks only that the key exists, not that its value works as a link.
            return article.AdditionalInfos.ContainsKey(_additionalInfoKey);
        }
    }
}
