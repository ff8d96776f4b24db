/*
 * Implements the update handler over HTTP. The constructor joins the server address with fixed
 * relative API routes once, and each method fills a route's placeholders, fetches it through
 * SOLRITRAUpdateHttpClientHelper and converts the text reply. Yes/no queries count only a
 * case-insensitive "true" reply as yes. The file list arrives as JSON and is deserialized with
 * Newtonsoft.Json. Download fetches the whole file in one call and reports progress only once, at
 * the end.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;

namespace GARMEREL.Lib.Update
{
    class SOLRITRACoreUpdateHandler : IRMSUpdateHandler
    {
        private const string DownloadFileUrlFormat = "api/v1/SOLRITRAUpdate/Download/{0}";
        private const string DownloadCachePathUrl = "api/v1/SOLRITRAUpdate/CachePath";
        private const string HasFastUpdateUrlFormat = "api/v1/SOLRITRAUpdate/FastUpdate/{0}/{1}";
        private const string IsActiveUrl = "api/v1/SOLRITRAUpdate/Initialized";
        private const string LoadFileListUrlFormat = "api/v1/SOLRITRAUpdate/{0}";

        private readonly string _downloadFileUrl;
        private readonly string _downloadCachePathUrl;
        private readonly string _hasFastUpdateUrl;
        private readonly string _isActiveUrl;
        private readonly string _loadFileListUrl;

        public SOLRITRACoreUpdateHandler(string updateServerAddress)
        {
            // The routes are appended by plain string concatenation, so the address goes through
            // EnsureTrailingSlash first.
            var address = StringExtensions.EnsureTrailingSlash(updateServerAddress);

            // The stored URLs still hold their {0}/{1} placeholders, which each call fills with
            // string.Format.
            _downloadFileUrl = address + DownloadFileUrlFormat;
            _downloadCachePathUrl = address + DownloadCachePathUrl;
            _hasFastUpdateUrl = address + HasFastUpdateUrlFormat;
            _isActiveUrl = address + IsActiveUrl;
            _loadFileListUrl = address + LoadFileListUrlFormat;
        }

        public void Dispose()
        {
        }


        public bool Download(SOLRITRAUpdateFile file, string fileName, SOLRITRAUpdateProgressEventHandler progress)
        {
            // The file path is escaped before it goes into the {0} slot of the download route.
            var path = string.Format(_downloadFileUrl, Uri.EscapeUriString(file.FilePath));
            SOLRITRAUpdateHttpClientHelper.Download(path, fileName);
            // Progress is reported only after the download finishes, with 100. If the callback
            // returns true (cancel), the method returns false even though the file is already
            // written.
            var isProgerssCanceled = progress(100);

            return !isProgerssCanceled;
        }

        public string GetDownloadCachePath()
        {
            var result = SOLRITRAUpdateHttpClientHelper.DownloadString(_downloadCachePathUrl);
            return result;
        }

        public bool HasFastUpdate(SOLRITRAUpdateLayer layer, string hashClient)
        {
            // The layer is sent by its enum member name. For an undefined value Enum.GetName
            // returns null, which string.Format renders as an empty segment.
            var path = string.Format(_hasFastUpdateUrl, Enum.GetName(typeof(SOLRITRAUpdateLayer), layer), hashClient);
            var response = SOLRITRAUpdateHttpClientHelper.DownloadString(path);
            // The comparison ignores case, so "True" and "TRUE" count as yes. A reply with extra
            // whitespace or quotes, such as "\"true\"", counts as no.
            return string.Compare(response, "true", true) == 0;
        }

        public bool IsActive()
        {
            var response = SOLRITRAUpdateHttpClientHelper.DownloadString(_isActiveUrl);
            return string.Compare(response, "true", true) == 0;
        }

        public SOLRITRAUpdateFileList LoadFileList(SOLRITRAUpdateLayer layer)
        {
            var path = string.Format(_loadFileListUrl, Enum.GetName(typeof(SOLRITRAUpdateLayer), layer));
            var response = SOLRITRAUpdateHttpClientHelper.DownloadString(path);

            var serializer = new JsonSerializer();
            using (var sr = new StringReader(response))
            using (var reader = new JsonTextReader(sr))
            {
                var updateFile = serializer.Deserialize<SOLRITRAUpdateFileList>(reader);
                return updateFile;
            }
        }
    }
}
