/*
 * Picks the language ID at construction, applies it as the current thread's culture and UI
 * culture, and lets ChangeLanguage switch it later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using PremiumPlugInTemplate.Resources;

namespace PremiumPlugInTemplate.Controller
{
	internal class LanguageController : ILanguageController
	{
		public int LanguageId { get; set; }

		public List<int> AllowedLanguages { get; set; }

		public LanguageController()
		{
			AllowedLanguages = new List<int>();
			// Each comma-separated entry is trimmed and converted, so " 1031, 2057" gives [1031,
			// 2057]; an empty or non-numeric entry makes Convert.ToInt32 throw.
			string[] languageIds = Configuration.AllowedLanguages.Split(',');
			foreach (string languageId in languageIds)
			{
				AllowedLanguages.Add(Convert.ToInt32(languageId.Trim()));
			}
			// The thread culture's LCID is kept only if allowed; otherwise 2057 is used.
			LanguageId = (AllowedLanguages.Contains(Thread.CurrentThread.CurrentCulture.LCID) ? Thread.CurrentThread.CurrentCulture.LCID : 2057);
			string[] commandLineArgs = Environment.GetCommandLineArgs();
			int languageIdArg;
			// An allowed numeric first command-line argument overrides that, so culture 1033 with
			// argument "1031" yields 1031.
			if (commandLineArgs.Length > 1 && int.TryParse(commandLineArgs[1], out languageIdArg) && AllowedLanguages.Contains(languageIdArg))
			{
				LanguageId = languageIdArg;
			}
			CultureInfo cultureInfo = new CultureInfo(LanguageId);
			Thread.CurrentThread.CurrentCulture = cultureInfo;
			Thread.CurrentThread.CurrentUICulture = cultureInfo;
		}

		public void ChangeLanguage(int langId)
		{
			LanguageId = langId;
			if (!AllowedLanguages.Contains(LanguageId))
			{
				LanguageId = 2057;
			}
			Thread.CurrentThread.CurrentCulture = new CultureInfo(LanguageId);
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(LanguageId);
		}
	}
}
