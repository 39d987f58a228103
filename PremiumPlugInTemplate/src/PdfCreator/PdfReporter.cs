/*
 * Turns two JSON strings into a PDF through a Stimulsoft report template loaded from bytes: data
 * is registered and the report compiled, then rendered and exported. CreatePdfFile runs these
 * steps in that required order on the same StiReport.
 */
using System;
using System.Data;
using Dial.Infrastructure.Logging;
using PremiumPlugInTemplate.Controller;
using Stimulsoft.Base;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;

namespace PremiumPlugInTemplate.PdfCreator
{
	public class PdfReporter
	{
		private ILogger _logger;
		private StiReport _report;

		public PdfReporter(byte[] pdfStyle, ILoggingController loggingController)
		{
			// StiLicense.Key is static, so setting it here applies process-wide before the report
			// is built.
			_logger = loggingController.Factory.CreateForType<PdfReporter>(); StiLicense.Key =
				"YOUR_STIMULSOFT_LICENSE_KEY";
			_report = new StiReport();
			_report.Load(pdfStyle);
		}

		public void CreatePdfFile(string articleJson, string resourceJson, string pdfFilePath)
		{
			LoadData(articleJson, resourceJson);
			SaveReportPdf(pdfFilePath);
		}

		private void LoadData(string articleJson, string resourceJson)
		{
			DataSet articleDataSet = StiJsonToDataSetConverter.GetDataSet(articleJson);
			DataSet resourceDataSet = StiJsonToDataSetConverter.GetDataSet(resourceJson);

			// Clearing earlier databases and data sources lets one instance be reused for several
			// files without data from a previous call staying registered.
			_report.Dictionary.Databases.Clear();
			_report.Dictionary.DataSources.Clear();


			// Names under which the two data sets are registered; Synchronize then updates the
			// dictionary from them before compiling.
			_report.RegData("root", articleDataSet);
			_report.RegData("Resources", resourceDataSet);
			_report.Dictionary.Synchronize();
			_report.Compile();
		}

		private void SaveReportPdf(String pdfFilePath)
		{
			_report.Render();
			StiPdfExportSettings settings = new StiPdfExportSettings
			{
				EmbeddedFonts = true,
				UseUnicode = true,
				ImageResolution = 300f,
				ImageQuality = 1f
			};
			// Export failures are logged and passed on, so the caller does not open a missing file.
			try
			{
				_report.ExportDocument(StiExportFormat.Pdf, pdfFilePath, settings);
			}
			catch (Exception ex)
			{
				_logger.Error(ex, "Can't save pdf file. " + ex.Message);
				throw;
			}
		}
	}
}
