/*
 * Contract for reading the current language id, setting which ids are allowed and switching
 * language.
 */
using System.Collections.Generic;

namespace PremiumPlugInTemplate.Controller
{
    public interface ILanguageController
    {
        int LanguageId { get; }
        List<int> AllowedLanguages { get; set; }

        void ChangeLanguage(int langId);
    }
}
