/*
 * Contract for sending ULD files to the IFC export service and receiving IFC output, either as raw
 * bytes or as .ifc files extracted next to each source file. Each operation comes in overloads
 * that differ only in whether an export configuration and a timeout are given. Credential and
 * availability checks let callers test the connection before uploading, and ReportProgress reports
 * each finished single-file attempt.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dial.IfcLuminaireExport.ExportStrategy.Interface;

namespace Dial.IfcLuminaireExport.HttpIfcRequestor.Interface
{
	public interface IHttpIfcRequestor
	{
		/// <summary>
		/// Returns the zipped IFC bytes from the service for one ULD file without writing anything
		/// to disk.
		/// </summary>
		Task<byte[]> UploadSingleUldAsync(string filePath, string username, string password, CancellationToken ct);
		Task<byte[]> UploadSingleUldAsync(string filePath, string username, string password, IExportConfiguration exportConfig, CancellationToken ct);
		Task<byte[]> UploadSingleUldAsync(string filePath, string username, string password, CancellationToken ct, System.TimeSpan timeout);
		Task<byte[]> UploadSingleUldAsync(string filePath, string username, string password, IExportConfiguration configuration, CancellationToken ct, System.TimeSpan timeout);

		/// <summary>
		/// Writes the result beside the source file and extracts its .ifc entries, returning
		/// nothing.
		/// </summary>
		Task UploadSingleUldAndUnzipAsync(string filePath, string username, string password, CancellationToken ct);
		Task UploadSingleUldAndUnzipAsync(string filePath, string username, string password, IExportConfiguration configuration, CancellationToken ct);
		Task UploadSingleUldAndUnzipAsync(string filePath, string username, string password, CancellationToken ct, System.TimeSpan timeout);
		Task UploadSingleUldAndUnzipAsync(string filePath, string username, string password, IExportConfiguration configuration, CancellationToken ct, System.TimeSpan timeout);

		/// <summary>
		/// Returns one byte array per uploaded file, in input order; cancellation can shorten the
		/// list.
		/// </summary>
		Task<IEnumerable<byte[]>> UploadUldsAsync(IEnumerable<string> filePaths, string username, string password, CancellationToken ct);
		Task<IEnumerable<byte[]>> UploadUldsAsync(IEnumerable<string> filePaths, string username, string password, IExportConfiguration configuration, CancellationToken ct);
		Task<IEnumerable<byte[]>> UploadUldsAsync(IEnumerable<string> filePaths, string username, string password, CancellationToken ct, System.TimeSpan timeout);
		Task<IEnumerable<byte[]>> UploadUldsAsync(IEnumerable<string> filePaths, string username, string password, IExportConfiguration exportConfiguration, CancellationToken ct, System.TimeSpan timeout);

		/// <summary>
		/// Rejects an empty path collection before any upload.
		/// </summary>
		Task UploadUldsAndUnzipAsync(IEnumerable<string> filePaths, string username, string password, CancellationToken ct);
		Task UploadUldsAndUnzipAsync(IEnumerable<string> filePaths, string username, string password, IExportConfiguration configuration, CancellationToken ct);
		Task UploadUldsAndUnzipAsync(IEnumerable<string> filePaths, string username, string password, CancellationToken ct, System.TimeSpan timeout);
		Task UploadUldsAndUnzipAsync(IEnumerable<string> filePaths, string username, string password, IExportConfiguration configuration, CancellationToken ct, System.TimeSpan timeout);

		/// <summary>
		/// Returns the service's status code rather than a boolean, so callers decide what counts
		/// as valid credentials.
		/// </summary>
		Task<HttpStatusCode> CheckCredentialsAsync(string username, string password);
		Task<HttpStatusCode> CheckCredentialsAsync(string username, string password, CancellationToken token, System.TimeSpan timeout);
		Task<HttpStatusCode> CheckCredentialsAsync(string username, string password, System.TimeSpan timeout);

		Task<bool> IsServerOnline();

		/// <summary>
		/// Raised after each single-file upload attempt, successful or not.
		/// </summary>
		event System.EventHandler ReportProgress;
	}
}
