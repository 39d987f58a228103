/*
 * Uploads ULD files to a REST export service and gets back zipped IFC data, optionally unpacking
 * the .ifc entries next to the source file. Every public overload funnels into one fully
 * parameterised method, filling in a new ExportConfiguration and a three-minute timeout. Each
 * endpoint ("alive", "status", "upload") is built by appending its name to the base URI given to
 * the constructor. A single upload goes through existence check, multipart POST, status-code
 * mapping to typed exceptions, and logging. ReportProgress fires once per single-file attempt.
 * Batch methods either collect byte arrays in memory or write, extract and delete a temporary zip
 * per file, strictly one file after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dial.IfcLuminaireExport.ExportStrategy.Implementation;
using Dial.IfcLuminaireExport.ExportStrategy.Interface;
using Dial.IfcLuminaireExport.HttpIfcRequestor.Exceptions;
using Dial.IfcLuminaireExport.HttpIfcRequestor.Interface;
using Dial.Infrastructure.Logging;
using RestSharp;
using RestSharp.Authenticators;

namespace Dial.IfcLuminaireExport.HttpIfcRequestor.Implementation
{
	/// <summary>
	/// Holds no per-request state beyond the base URI and logger, so each call builds its own
	/// RestClient; overlapping calls share only the ServicePointManager protocol setting changed
	/// during upload.
	/// </summary>
	public sealed class HttpIfcRequestor : IHttpIfcRequestor
	{
		private readonly Uri _baseUri;
		private readonly ILogger _logger;

		public HttpIfcRequestor(ILoggerFactory loggerFactory, Uri baseUri)
		{
			// The logger is created before validation so a malformed URI can itself be logged as
			// fatal before the exception leaves the constructor.
			_logger = loggerFactory.CreateForType<HttpIfcRequestor>();

			if (!baseUri.IsWellFormedOriginalString())
			{
				var exception = new UriFormatException("Passed Uri is malformed.");
				_logger.Fatal(exception);

				throw exception;
			}

			_baseUri = baseUri;
		}

		public async Task UploadSingleUldAndUnzipAsync(string filePath, string username, string password, CancellationToken ct)
		{
			await UploadSingleUldAndUnzipAsync(filePath, username, password, new ExportConfiguration(), ct, TimeSpan.FromMinutes(3));
		}

		public async Task UploadSingleUldAndUnzipAsync(string filePath, string username, string password, IExportConfiguration configuration, CancellationToken ct)
		{
			await UploadSingleUldAndUnzipAsync(filePath, username, password, configuration, ct, TimeSpan.FromMinutes(3));
		}

		public async Task UploadSingleUldAndUnzipAsync(string filePath, string username, string password, CancellationToken ct, TimeSpan timeout)
		{
			await UploadSingleUldAndUnzipAsync(filePath, username, password, new ExportConfiguration(), ct, timeout);
		}

		/// <summary>
		/// Order matters: the zip must be written before extraction and deleted only afterwards.
		/// For C:\data\lamp.uld the response goes to C:\data\lamp.zip, overwriting any file of that
		/// name, and lamp.zip is removed once its .ifc entries are extracted. If any step throws,
		/// the later steps do not run and the zip can stay on disk.
		/// </summary>
		public async Task UploadSingleUldAndUnzipAsync(string filePath, string username, string password, IExportConfiguration configuration, CancellationToken ct, TimeSpan timeout)
		{
			if (!File.Exists(filePath))
			{
				var errorMessage = "Could not find file: " + filePath;
				_logger.Error(errorMessage);
				throw new FileNotFoundException(errorMessage);
			}

			var ifcAsBytes = await UploadSingleUldAsync(filePath, username, password, configuration, ct, timeout);
			var zippedFileName = ChangeExtension(filePath);
			WriteBytesToFile(zippedFileName, ifcAsBytes);
			ExtractIfcFile(zippedFileName);
			DeleteZipFile(zippedFileName);
		}

		public async Task<IEnumerable<byte[]>> UploadUldsAsync(IEnumerable<string> filePaths, string username, string password, CancellationToken ct, TimeSpan timeout)
		{
			return await UploadUldsAsync(filePaths, username, password, new ExportConfiguration(), ct, timeout);
		}

		/// <summary>
		/// Unlike the unzip variants, this checks credentials for blank values and probes the alive
		/// endpoint once before the loop, then uploads files one by one.
		/// </summary>
		public async Task<IEnumerable<byte[]>> UploadUldsAsync(IEnumerable<string> filePaths, string username, string password, IExportConfiguration exportConfiguration, CancellationToken ct, TimeSpan timeout)
		{
			if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
				throw new ArgumentNullException("Either username or password where null");

			var serverStatus = await IsServerOnline();

			if (!serverStatus)
				throw new ServiceNotAvailableException("Could not connect to Service.");

			var ifcByteArrays = new List<byte[]>();

			foreach (var filePath in filePaths)
			{
				// Cancellation is checked only between files: a request made mid-upload lets the
				// current file finish (or be cancelled by RestSharp via ct), and the files done so
				// far are returned without an exception.
				if (ct.IsCancellationRequested) return ifcByteArrays;

				var ifc = await UploadSingleUldAsync(filePath, username, password, exportConfiguration, ct, timeout);
				ifcByteArrays.Add(ifc);
			}

			return ifcByteArrays;
		}

		public async Task<IEnumerable<byte[]>> UploadUldsAsync(IEnumerable<string> filePaths, string username, string password, IExportConfiguration configuration, CancellationToken ct)
		{
			return await UploadUldsAsync(filePaths, username, password, configuration, ct, TimeSpan.FromMinutes(3));
		}

		public async Task<IEnumerable<byte[]>> UploadUldsAsync(IEnumerable<string> filePaths, string username, string password, CancellationToken ct)
		{
			return await UploadUldsAsync(filePaths, username, password, new ExportConfiguration(), ct, TimeSpan.FromMinutes(3));
		}

		public async Task UploadUldsAndUnzipAsync(IEnumerable<string> filePaths, string username, string password, CancellationToken ct)
		{
			await UploadUldsAndUnzipAsync(filePaths, username, password, new ExportConfiguration(), ct, TimeSpan.FromMinutes(3));
		}

		public async Task UploadUldsAndUnzipAsync(IEnumerable<string> filePaths, string username, string password, IExportConfiguration configuration, CancellationToken ct)
		{
			await UploadUldsAndUnzipAsync(filePaths, username, password, configuration, ct, TimeSpan.FromMinutes(3));
		}

		public async Task UploadUldsAndUnzipAsync(IEnumerable<string> filePaths, string username, string password, CancellationToken ct, TimeSpan timeout)
		{
			await UploadUldsAndUnzipAsync(filePaths, username, password, new ExportConfiguration(), ct, timeout);
		}

		public async Task UploadUldsAndUnzipAsync(IEnumerable<string> filePaths, string username, string password, IExportConfiguration configuration, CancellationToken ct, TimeSpan timeout)
		{
			// Materialising the sequence once avoids enumerating a lazy query twice, first for Any
			// and again in the loop.
			var paths = filePaths as string[] ?? filePaths.ToArray();

			if (!paths.Any())
				throw new CollectionEmptyException("Given collection of filePaths must not be empty.");

			// Files are processed sequentially; the first failure aborts the rest, and files
			// already handled keep their extracted .ifc output.
			foreach (var filePath in paths)
			{
				await UploadSingleUldAndUnzipAsync(filePath, username, password, configuration, ct, timeout);
			}
		}

		public async Task<byte[]> UploadSingleUldAsync(string filePath, string username, string password, CancellationToken ct)
		{
			return await UploadSingleUldAsync(filePath, username, password, new ExportConfiguration(), ct, TimeSpan.FromMinutes(3));
		}

		public async Task<byte[]> UploadSingleUldAsync(string filePath, string username, string password, IExportConfiguration exportConfig, CancellationToken ct)
		{
			return await UploadSingleUldAsync(filePath, username, password, exportConfig, ct, TimeSpan.FromMinutes(3));
		}

		public async Task<byte[]> UploadSingleUldAsync(string filePath, string username, string password, CancellationToken ct, TimeSpan timeout)
		{
			return await UploadSingleUldAsync(filePath, username, password, new ExportConfiguration(), ct, timeout);
		}

		/// <summary>
		/// Central single-upload path used by all other upload methods. Every exception is logged
		/// with a matching message and rethrown unchanged, so callers see the original exception
		/// type.
		/// </summary>
		public async Task<byte[]> UploadSingleUldAsync(string filePath, string username, string password, IExportConfiguration configuration, CancellationToken ct, TimeSpan timeout)
		{
			try
			{
				var ifcAsByteArray = await UploadUldAsync(filePath, username, password, configuration, ct, timeout);
				_logger.Info($"Successfully uploaded {filePath} to {_baseUri.AbsolutePath}");
				return ifcAsByteArray;
			}
			catch (ArgumentNullException argumentNullException)
			{
				_logger.Error(argumentNullException, "Provided uri was null.");
				throw;
			}
			catch (ArgumentOutOfRangeException argumentOutOfRangeException)
			{
				_logger.Error(argumentOutOfRangeException, "Length of URI was larger than 255 characters.");
				throw;
			}
			catch (System.Net.Sockets.SocketException socketException)
			{
				_logger.Error(socketException, "An error while resolving the URI ocurred.");
				throw;
			}
			catch (ArgumentException argumentException)
			{
				_logger.Error(argumentException, "The URI was invalid.");
				throw;
			}
			catch (AuthorisationFailureException authorisationFailure)
			{
				_logger.Error(authorisationFailure, "Could not authorize User. Are username and password correct?");
				throw;
			}
			catch (ExportForbiddenException exportForbiddenException)
			{
				_logger.Error(exportForbiddenException, "Uld-Manufacturername differs from Username. Cannot continue.");
				throw;
			}
			catch (Exception e)
			{
				_logger.Error(e,"Could not upload Uld file to server");
				throw;
			}
			finally
			{
				// Runs after success and failure alike, so a batch of three files raises
				// ReportProgress three times if all three are attempted.
				OnReportProgress(new EventArgs());
			}
		}

		public async Task<HttpStatusCode> CheckCredentialsAsync(string username, string password)
		{
			// Uses no cancellation and a 60-second timeout.
			return await CheckCredentialsAsync(username, password, default(CancellationToken), new TimeSpan(0, 0, 60));
		}

		public async Task<HttpStatusCode> CheckCredentialsAsync(string username, string password, TimeSpan timeout)
		{
			return await CheckCredentialsAsync(username, password, default(CancellationToken), timeout);
		}

		/// <summary>
		/// Returns the status code of GET "status" instead of mapping it to exceptions, so a wrong
		/// password shows up as 401 in the result rather than as a thrown error. Blank credentials
		/// and a failed alive probe still throw.
		/// </summary>
		public async Task<HttpStatusCode> CheckCredentialsAsync(string username, string password, CancellationToken token, TimeSpan timeout)
		{
			if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
			{
				var errorMessage = "Username or password are null or whitespace";
				var exception = new ArgumentNullException(errorMessage);
				_logger.Error(exception,errorMessage);
				throw exception;
			}

			var serverStatus = await IsServerOnline();
			if(!serverStatus)
				throw new ServiceNotAvailableException("Could not connect to Service.");

			var baseUrl = new Uri(_baseUri + "status");
			var client = new RestClient
			{
				BaseUrl = baseUrl,
				Authenticator = new SimpleAuthenticator("UserName", username, "Password", password),
				Timeout = ToMilliseconds(timeout)
			};

			var request = new RestRequest();

			try
			{
				var response = await client.ExecuteGetTaskAsync(request, token);
				return response.StatusCode;
			}
			catch (Exception e)
			{
				_logger.Error(e, "Could not establish connection to server.");
				throw;
			}
		}

		/// <summary>
		/// True only when the "alive" endpoint answers within 60 seconds and RestSharp reports the
		/// response successful; this result is what batch uploads and credential checks use to
		/// decide whether to throw ServiceNotAvailableException.
		/// </summary>
		public async Task<bool> IsServerOnline()
		{
			return await IsServerAlive(new TimeSpan(0, 0, 60));
		}

		public event EventHandler ReportProgress;

		private void DeleteZipFile(string zippedFileName)
		{
			// A blank name is only logged and the method returns, so the caller continues without
			// an exception.
			if (string.IsNullOrWhiteSpace(zippedFileName))
			{
				_logger.Error("Could not delete Zip-File. Given filename was null or whitespace.");
				return;
			}

			try
			{
				File.Delete(zippedFileName);
			}
			catch (Exception e)
			{
				_logger.Error(e, $"Could not delete file: {zippedFileName}");
				throw;
			}
		}

		private void WriteBytesToFile(string zippedFileName, byte[] zippedIfc)
		{
			if (string.IsNullOrWhiteSpace(zippedFileName))
			{
				_logger.Error("Could not write bytes to Zip-File. Given filename was null or whitespace.");
				return;
			}

			try
			{
				File.WriteAllBytes(zippedFileName, zippedIfc);
			}
			catch (Exception e)
			{
				_logger.Error(e, $"Could not write to file: {zippedFileName}");
				throw;
			}
		}

		private string ChangeExtension(string filePath)
		{
			string zippedFileName;

			try
			{
				// Path.ChangeExtension replaces only the last extension, e.g. "lamp.v2.uld"
				// becomes "lamp.v2.zip".
				zippedFileName = Path.ChangeExtension(filePath, "zip");
			}
			catch (ArgumentException e)
			{
				var errorMessage = "Could not change extension of " + filePath;
				_logger.Error(e, errorMessage);
				throw;
			}

			return zippedFileName;
		}

		private async Task<bool> IsServerAlive(TimeSpan timeout)
		{
			var uri = new Uri(_baseUri + "alive");
			var client = new RestClient {BaseUrl = uri, Timeout = ToMilliseconds(timeout)};
			var request = new RestRequest();
			try
			{
				var response = await client.ExecuteGetTaskAsync(request);
				return response.IsSuccessful;
			}
			catch (Exception e)
			{
				_logger.Error(e, "Could not establish connection to server.");
				throw;
			}
		}

		private static int ToMilliseconds(TimeSpan timeout)
		{
			// Converts the timeout for RestSharp's int millisecond field, capping at int.MaxValue,
			// e.g. three minutes gives 180000.
			return timeout < TimeSpan.Zero ? timeout.Milliseconds : (int)Math.Min(int.MaxValue, timeout.TotalMilliseconds);
		}

		private void OnReportProgress(EventArgs e)
		{
			ReportProgress?.Invoke(this, e);
		}

		/// <summary>
		/// Builds a multipart POST to the "upload" endpoint with the file under its own name plus
		/// four export flags as form parameters, and hands the response to ParseResponse for status
		/// mapping.
		/// </summary>
		private async Task<byte[]> UploadUldAsync(string filePath, string username, string password, IExportConfiguration exportConfiguration, CancellationToken token, TimeSpan timeout)
		{
			if(!File.Exists(filePath))
				throw new FileNotFoundException("Couldn't find the File: " + filePath);

			// This sets a process-wide static, so every later HTTPS connection in the process is
			// also limited to TLS 1.2.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			var filename = Path.GetFileName(filePath);
			var uri = new Uri(_baseUri+"upload");
			var client = new RestClient
			{
				BaseUrl = uri,
				Authenticator = new SimpleAuthenticator("UserName", username, "Password", password),
				Timeout = ToMilliseconds(timeout)
			};

			var request = new RestRequest(Method.POST);
			request.AddHeader("Connection", "keep-alive");
			request.AddFile(filename, filePath, "application/x-www-form-urlencoded");
			request.AddParameter("With3DModel", exportConfiguration.ExportWith3DModel);
			request.AddParameter("WithBoundingBox", exportConfiguration.ExportWithBoundingBox);
			request.AddParameter("WithLeoVisualisation", exportConfiguration.VisualizeLeos);
			request.AddParameter("ExportLangId", exportConfiguration.ExportLanguageId);

			try
			{
				var response = await client.ExecutePostTaskAsync(request, token);
				return ParseResponse(response);
			
			}
			catch (Exception e)
			{
				_logger.Error(e, "Could not establish connection to server.");
				throw;
			}
		}

		/// <summary>
		/// Checks run in a fixed order: 401, 403 and 404 map to typed exceptions first, then a
		/// transport error stored by RestSharp is rethrown. Any other response, whatever its
		/// status, returns the raw body bytes.
		/// </summary>
		private byte[] ParseResponse(IRestResponse response)
		{
			if(response.StatusCode == HttpStatusCode.Unauthorized)
				throw new AuthorisationFailureException("Could not authorize user. Are username and password correct?");

			if(response.StatusCode == HttpStatusCode.Forbidden)
				throw new ExportForbiddenException("ULD-Manufacturername differs from username. Cannot export this ULD.");

			if(response.StatusCode == HttpStatusCode.NotFound)
				throw new ServiceNotAvailableException("Could not find REST-Endpoint. Is URL correct?");

			if (response.ErrorException != null)
			{
				_logger.Error(response.ErrorException, "Could not connect to Service.");
				throw response.ErrorException;
			}

			_logger.Info("Ifc data content received.");
			return response.RawBytes;
		}

		/// <summary>
		/// Only entries whose names end in ".ifc" in any letter case are extracted, into the zip's
		/// own directory; other entries are ignored.
		/// </summary>
		private void ExtractIfcFile(string zipPath)
		{
			using (var archive = ZipFile.OpenRead(zipPath))
			{
				var extractionPath = Path.GetDirectoryName(Path.GetFullPath(zipPath));

				foreach (var entry in archive.Entries)
				{
					if(!entry.FullName.EndsWith(".ifc", StringComparison.OrdinalIgnoreCase))
						continue;

					// If the zip's directory is missing, matching entries are skipped without
					// logging.
					if (Directory.Exists(extractionPath))
					{
						var extractionRoot = Path.GetFullPath(extractionPath);
						// The trailing separator keeps the prefix test exact: without it, a root
						// of C:\data would also accept C:\data2\x.ifc.
						if (!extractionRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
							extractionRoot += Path.DirectorySeparatorChar;

						var destinationPath = Path.GetFullPath(Path.Combine(extractionRoot, entry.FullName));
						// An entry named "../x.ifc" resolves outside the root and is logged and
						// skipped rather than written.
						if (!destinationPath.StartsWith(extractionRoot, StringComparison.OrdinalIgnoreCase))
						{
							_logger.Error($"Skipped zip entry outside of the extraction directory: {entry.FullName}");
							continue;
						}

						// ExtractToFile without overwrite throws if the .ifc already exists, which
						// ends the extraction and leaves the zip undeleted.
						entry.ExtractToFile(destinationPath);
					}
				}
			}
		}
	}
}
