using System;
using System.IO;
using Dial.Infrastructure.Logging;
using Dial.Infrastructure.Logging.Impl;
using PremiumPlugInTemplate.Resources;

namespace PremiumPlugInTemplate.Controller
{
	public class LoggingController : ILoggingController
	{
		public ILoggerFactory Factory { get; }

		public LoggingController()
		{
			// If any step throws, Factory stays null.
			try
			{
				// Logs go under the user's documents folder, one file per manufacturer name.
				string text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Example Vendor\\Logs");
				if (!Directory.Exists(text))
				{
					Directory.CreateDirectory(text);
				}
				string path = Configuration.ManufName + "Catalogue.txt";
				string file = Path.Combine(text, path);
				// Only warnings and more severe entries reach the file.
				Factory = new LogLevelFilterFactory(new SimpleTextLoggerFactory(file), LogLevel.Warning);
			}
			catch (Exception)
			{
			}
		}
	}
}
