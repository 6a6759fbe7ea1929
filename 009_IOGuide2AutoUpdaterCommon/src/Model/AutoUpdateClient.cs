/*
 * Talks to an update server over HTTP: it builds URLs from the server base and an object key,
 * reads Last-Modified, fetches JSON manifests, and downloads listed files while checking their
 * SHA-256 hash. One HttpClient with no timeout serves every call, so only the cancellation token
 * ends a slow request.
 */
using IOGuide2.AutoUpdater.Common.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.AutoUpdater.Common.Model
{
    public class AutoUpdateClient
    {
        public string ServerURL { get; }

        readonly HttpClient _client;

        public AutoUpdateClient(string serverURL)
        {
            // Blank or whitespace-only URLs are also rejected, with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(serverURL))
            {
                throw new ArgumentNullException(nameof(serverURL));
            }
            
            ServerURL = serverURL;
            _client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        }

        /// <summary>
        /// ServerURL and key are concatenated with no slash inserted, so ServerURL must end with
        /// any separator the key needs. Only that joined part is escaped; query is appended
        /// unescaped after a question mark.
        /// </summary>
        public string GetRequestURL(string key, string query = null)
        {
            string requestURL = Uri.EscapeUriString(ServerURL + key);

            if(!string.IsNullOrWhiteSpace(query))
            {
                requestURL += "?" + query;
            }
            return requestURL;
        }

        /// <summary>
        /// Sends a HEAD request and returns the content's Last-Modified header. A non-success
        /// status throws HttpRequestException, and a missing header makes .Value throw
        /// InvalidOperationException.
        /// </summary>
        public async Task<DateTimeOffset> GetLastModifiedAsync(string key, CancellationToken cancelToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Head, GetRequestURL(key)))
            {
                var headResponse = await _client.SendAsync(request, cancelToken);
                headResponse.EnsureSuccessStatusCode();
                return headResponse.Content.Headers.LastModified.Value;
            }
        }

        public async Task<T> RequestManifest<T>(string key, CancellationToken cancelToken) where T : IManifest
        {
            using (var response = await _client.GetAsync(GetRequestURL(key), HttpCompletionOption.ResponseHeadersRead, cancelToken))
            {
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// The steps run in this order: check that the target stays under destBasePath, send the
        /// request, fail on a bad status, create missing folders and add them to createdFolders,
        /// write the body, then hash it. A hash mismatch throws after the file is already written.
        /// </summary>
        public async Task RequestFileAsync(string query, string baseKey, string destBasePath, HashedFile hashedFile, List<string> createdFolders, CancellationToken cancelToken)
        {
            var key = FilePathUtility.GetObjectKey(baseKey, hashedFile.FilePath);

            // GetFullPath resolves segments such as .. in the manifest path before the containment
            // check.
            var destPath = Path.GetFullPath(Path.Combine(destBasePath, hashedFile.FilePath));

            if (IsUnderBasePath(destBasePath, destPath) == false)
            {
                throw new Exception($"file: {hashedFile.FilePath}, path is outside of the destination folder.");
            }

            using (var response = await _client.GetAsync(GetRequestURL(key, query), HttpCompletionOption.ResponseHeadersRead, cancelToken))
            {
                response.EnsureSuccessStatusCode();

                FileUtility.CreateDirectory(createdFolders, Path.GetDirectoryName(destPath));

                using (var contentStream = await response.Content.ReadAsStreamAsync())
                {
                    // Opened read-write because the written bytes are read back for hashing;
                    // FileMode.Create replaces any existing file.
                    using (var fileStream = await FileUtility.GetFileStreamAsync(destPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, cancelToken))
                    {
                        await contentStream.CopyToAsync(fileStream, 81920, cancelToken);

                        // Rewinds so the hash covers the whole file just written.
                        fileStream.Position = 0;
                        
                        var fileHash = HashUtility.ComputeHash(fileStream);

                        if (hashedFile.Hash.SequenceEqual(fileHash) == false)
                        {
                            throw new Exception($"file: {hashedFile.FilePath}, hash does not matched.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares with a trailing separator so that a sibling such as C:\appx is not taken as
        /// under C:\app. An empty base means the current directory, and case is ignored.
        /// </summary>
        private static bool IsUnderBasePath(string basePath, string fullPath)
        {
            var baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            if (baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
            {
                baseFullPath += Path.DirectorySeparatorChar;
            }
            return fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
