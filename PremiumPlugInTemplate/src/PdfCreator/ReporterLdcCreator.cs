/*
 * Renders a stored photometry file as a polar chart image for reports: the file is fetched by id,
 * parsed, optionally given a flux and converted to absolute values, then drawn as a 300 dpi bitmap
 * and returned as bytes. Any failure is logged and yields null.
 */
using System;
using System.Drawing;
using System.IO;
using Dial.Infrastructure.Logging;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Graphics.Public;
using Dial.PhotometrySuite.Import.Public;
using PremiumPlugInTemplate.Controller;
using PremiumPlugInTemplate.Repository;
using Module = Dial.PhotometrySuite.Import.Module;
using ModuleCharts = Dial.PhotometrySuite.Graphics.Module.Charts;
using ModuleChartSettings = Dial.PhotometrySuite.Graphics.Module.ChartSettings;

namespace PremiumPlugInTemplate.PdfCreator
{
	public class ReporterLdcCreator
	{
		private readonly IDatabaseAccess _databaseAccess;
		private readonly ILogger _logger;
		private readonly ILanguageController _languageController;
		public ReporterLdcCreator(IDatabaseAccess databaseAccess, ILoggingController loggingController, ILanguageController languageController)
		{
			_databaseAccess = databaseAccess;
			_logger = loggingController.Factory.CreateForType<ReporterLdcCreator>();
			_languageController = languageController;
		}

		public byte[] GetPolarLdc(int fileId, double flux, bool convertToAbsolute)
		{
			try
			{
				using (var fileStream = new MemoryStream(_databaseAccess.Dba.GetFile(fileId, true, false).BinaryContent))
				{
					IPhotometryParser parser = Module.CreatePhotometryParser(LorReturnMode.Smart);
					IPolarLdcSettings ldcSettings = ModuleChartSettings.CreateForPolarLdc();
					// A flux of 0 or below keeps the chart settings' default; for example 0 leaves
					// OtherFlux untouched, while 1200 sets it to 1200.
					if (flux > 0)
					{
						ldcSettings.OtherFlux = flux;
					}

					IPhotometryData data = parser.Parse(fileStream, false);
					// Conversion runs on the parsed data before the chart is built, so the chart
					// draws the converted values.
					if (convertToAbsolute)
						data.ConvertFromRelativeToAbsolute();
					IPolarLdcChart chart = ModuleCharts.CreatePolarLdcChart(data,ldcSettings);
					using (var bmp = (Bitmap)chart.Create(GfxFormat.Bmp))
					{
						bmp.SetResolution(300, 300);
						return GfxFactory.SaveToByteArray(bmp);
					}
				}
			}
			catch (OverflowException ex)
			{
				// An OverflowException is reported as an invalid photometry file for that id;
				// other exceptions are logged as they are.
				_logger.Error(ex,
					string.Format("File {0} is not a valid photometry file."
						, fileId));
			}
			catch (Exception e)
			{
				_logger.Error(e);
			}
			return null;
		}
	}
}
