/*
 * Wraps HTTP GET calls to a licensing web service whose base URL comes from
 * CommonSettings.LicensingServiceUrl. Each public method fills one of the URL templates at the end
 * of the class with its arguments, and in most cases also the product version from IProductInfo.
 * It then opens its own HttpClient and rejects non-success statuses. Depending on the call, the
 * body is buffered into a MemoryStream by CopyStream, returned as text, mapped to a CheckSignal
 * value, or, for DownloadInstaller, followed to a second URL whose content is saved to a temp
 * file. The constructor and GetCheckSignal also change process-wide networking settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using Evtalix.Framework.Licensing;
using NLog;

namespace Evtalix.Framework.Common
{
    /// <summary>
    /// Clients which calls Evtalix.API services.
    /// </summary>
    public class EvtalixServicesClient
    {
        /// <summary>
        /// Supplies the Version sent as the ver query parameter by every call except
        /// DownloadInstaller.
        /// </summary>
        private readonly IProductInfo _info;

        public EvtalixServicesClient(IProductInfo info, CommonSettings settings)
        {
            _info = info;
            // Stored once; the URL properties at the end of the class append their paths to it on
            // every access.
            _serviceBase = settings.LicensingServiceUrl;
            // The credentials go on the process-wide default proxy, so they affect every
            // WebRequest-based call in the process, not only this client; the assignment runs
            // inside DoAndHandleAsNonCriticalException on the class logger.
            _logger.DoAndHandleAsNonCriticalException(() =>
            {
                // Set proxy Credentials
                WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            });
        }

        public virtual async Task<Stream> DownloadActivated(string serialNumber, string productCode)
        {
            _logger.Trace("DownloadActivated()");
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(new Uri(string.Format(_uriActivate, 
                    serialNumber, productCode, _info.Version)));
                // Any non-success status, whatever its code, becomes a plain Exception with the
                // invalid-serial message, so callers cannot tell a server error from a rejected
                // serial.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception("The serial number appears to be invalid.");
                }

                response.EnsureSuccessStatusCode();
                var stream = await response.Content.ReadAsStreamAsync();
                
                return await CopyStream(stream);
            }
            
        }

        public virtual async Task<Stream> DownloadFromServer(string licenseKey, string productCode, string clientEmail, string clientName)
        {
            _logger.Trace("DownloadFromServer()");
            using (var httpClient = new HttpClient())
            {
                // GetStreamAsync throws HttpRequestException on a non-success status, so no
                // separate status check is needed here.
                var stream = await httpClient.GetStreamAsync(new Uri(string.Format(_uriCheck,
                    licenseKey, productCode, _info.Version, clientEmail, clientName)));
                return await CopyStream(stream);
            }
        }

        public virtual async Task<Stream> DownloadNewTrial(string productCode)
        {
            _logger.Trace("DownloadNewTrial()");
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(new Uri(string.Format(_uriGetTrial, productCode, _info.Version)));
                response.EnsureSuccessStatusCode();
                var stream = await response.Content.ReadAsStreamAsync();
                return await CopyStream(stream);
            }
        }

        public virtual async Task FreeSignal(string licenseKey, string productCode)
        {
            _logger.Trace("FreeSignal()");
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(new Uri(string.Format(_uriCheckFreeSignal,
                    licenseKey,
                    productCode,
                    _info.Version)));
                // Only the status matters here; the response body is ignored, and a non-success
                // code throws HttpRequestException.
                response.EnsureSuccessStatusCode();
            }
        }

        public virtual async Task<string> DownloadInstaller(string productCode)
        {
            _logger.Trace("DownloadInstaller()");
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(new Uri(string.Format(_uriGetDownloadUrl, productCode)));
                response.EnsureSuccessStatusCode();
                string content = await response.Content.ReadAsStringAsync();

                // The body is read as a JSON string literal, so deserializing strips its quotes; a
                // JSON null body gives a null url.
                string url = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(content);
                // When no URL comes back, the method returns null and downloads nothing, so
                // callers must handle null as well as a file path.
                if (url.IsNullOrEmpty())
                {
                    return null;
                }

                using (var stream = await httpClient.GetStreamAsync(url))
                {
                    string tempFolder = EvtalixApplication.GetTempFolder();
                    Directory.CreateDirectory(tempFolder);
                    // The file is named after the last path segment of the URL, ignoring any query
                    // string, and sits in the shared temp folder, so two downloads with the same
                    // file name overwrite each other.
                    string tempFile = Path.Combine(tempFolder, Path.GetFileName(new Uri(url).AbsolutePath));

                    // File.OpenWrite does not truncate an existing file, so deleting first keeps
                    // bytes from an older, longer file from trailing the new content; Delete does
                    // nothing when the file is absent.
                    File.Delete(tempFile);
                    using (var fileStream = File.OpenWrite(tempFile))
                    {
                        await stream.CopyToAsync(fileStream);
                    }

                    return tempFile;
                }               
            }
        }

        public virtual async Task<string> GetLatestVersion(string productCode)
        {
            _logger.Trace("GetLatestVersion()");
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(new Uri(string.Format(_uriCheckForUpdates,
                    productCode,
                    _info.Version)));
                response.EnsureSuccessStatusCode();

                // Returns the raw response body unparsed; this method does not interpret the
                // version text.
                return await response.Content.ReadAsStringAsync();
            }
        }

        public virtual async Task<CheckSignal> GetCheckSignal(string licenseKey, string productCode)
        {
            _logger.Trace("GetCheckSignal()");
            // Force .NET to use TLS. Fixes: Invalid HTTP status code: {status code: 0, status: 0x0 reason: } 
            // TLS 1.2 support was added in .NET Framework 4.5.
            // TLS versions are selectable as of version 4.7.
            // https://stackoverflow.com/questions/15731670/why-does-an-invalid-http-status-code-0-0x0-reason-cause-a-webexception-when-t
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // The TLS 1.2 assignment just above is process-wide and replaces the whole protocol
            // set, so later requests from any code in the process use it, while calls made before
            // the first GetCheckSignal ran under the previous setting.
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(new Uri(string.Format(_uriCheckSignal,
                    licenseKey,
                    productCode,
                    _info.Version)));
                response.EnsureSuccessStatusCode();

                // The body is lowercased but not trimmed, so "UPDATE" maps to Update, while any
                // other text, including an empty body or one with whitespace or quotes around it,
                // maps to None.
                var signal = (await response.Content.ReadAsStringAsync()).ToLowerInvariant();
                if (signal == "update")
                {
                    return CheckSignal.Update;
                }
                else if (signal == "trial")
                {
                    return CheckSignal.Trial;
                }
                else
                {
                    return CheckSignal.None;
                }
            }            
        }

        /// <summary>
        /// Buffers the whole source into a MemoryStream and rewinds it to position 0, so the caller
        /// reads from the start with a stream that does not depend on the HttpClient disposed when
        /// the calling method returns; the caller owns the returned stream, and the source stream
        /// is not disposed here.
        /// </summary>
        private async Task<Stream> CopyStream(Stream stream)
        {
            var memStream = new MemoryStream();
            await stream.CopyToAsync(memStream);
            memStream.Position = 0;
            return memStream;
        }

        public enum CheckSignal
        {
            None,
            Update,
            Trial
        }

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly string _serviceBase;
        /// <summary>
        /// Each template is rebuilt from _serviceBase on every access; its placeholder numbers must
        /// match the argument order in the matching string.Format call, e.g. here {0} is the
        /// serial, {1} the product code and {2} the version.
        /// </summary>
        private string _uriActivate => _serviceBase + @"/Accounts/Activate?serialNumber={0}&productCode={1}&ver={2}";
        private string _uriCheck => _serviceBase + @"/Accounts/Check?licId={0}&productCode={1}&ver={2}&clientEmail={3}&clientName={4}";
        private string _uriCheckFreeSignal => _serviceBase + @"/Accounts/CheckFreeSignal?licId={0}&productCode={1}&ver={2}";
        private string _uriCheckSignal => _serviceBase + @"/Accounts/CheckSignal?licId={0}&productCode={1}&ver={2}";
        private string _uriGetTrial => _serviceBase + @"/Accounts/GetTrialLicense?productCode={0}&ver={1}";
        private string _uriCheckForUpdates => _serviceBase + @"/Accounts/CheckForUpdates?productCode={0}&ver={1}";
        private string _uriGetDownloadUrl => _serviceBase + @"/Accounts/GetProductDistribution?productCode={0}";
    }
}
