/*
 * Creates a logger factory that passes on warnings and above to a text file named after the
 * configured manufacturer name, under a Logs folder in the user's documents folder that is created
 * if absent.
 */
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
			try
			{
				string logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Example Vendor\\Logs");
				if (!Directory.Exists(logFolder))
				{
					Directory.CreateDirectory(logFolder);
				}
				string fileName = Configuration.ManufName + "Catalogue.txt";
				string filePath = Path.Combine(logFolder, fileName);
				Factory = new LogLevelFilterFactory(new SimpleTextLoggerFactory(filePath), LogLevel.Warning);
			}
			catch (Exception)
			{
			}
		}
	}
}
