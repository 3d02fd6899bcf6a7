/*
 * Read-only storage for an http or https URI. Content is fetched with a blocking GET that
 * identifies itself with the host's name and version. Writes and last-write queries always throw
 * ReadOnlyStorageException, and loads fail early with a StorageException when RhinoCode reports no
 * web connection.
 */
using System;
using System.Linq;
using System.Net.Http;
using Rhino.Runtime.Code.Platform;

namespace Rhino.Runtime.Code.Storage.Remote
{
    public sealed class HttpStorage : Storage
    {
        public static string[] HttpSchemes { get; } = new[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps };

        public override Uri Uri { get; protected set; }
        public override string Title { get; protected set; }
        public Host Host { get; }

        public HttpStorage(Host host, Uri uri)
        {
            if (uri is null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            // Schemes are compared case-insensitively against http and https; any other scheme
            // throws before state is set.
            if (!HttpSchemes.Any(s => uri.Scheme.Equals(s, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Exception("Uri is not of HTTP scheme");
            }

            Host = host;
            SetUriAndTitle(uri);
            // Set before InitState so the initial state is built for a read-only storage.
            IsReadOnly = true;
            InitState(uri);
        }

        public static HttpResponseMessage SendRequest(Host host, HttpMethod method, Uri uri)
        {
            using (var httpClient = new HttpClient())
            using (var request = new HttpRequestMessage(method, uri))
            {
                // Sent as e.g. "<host name> / <host version> rhinocodeplatform.rhino3d".
                request.Headers.Add("User-Agent", $"{host.Name} / {host.Version} rhinocodeplatform.rhino3d");
                request.Headers.Add("Accept", "*/*");

                // Blocks on the async call. SendAsync reads the whole response body by default, so
                // the returned message stays readable after the client and request are disposed;
                // the caller owns the response.
                return httpClient.SendAsync(request).Result;
            }
        }

        public override DateTime GetLastWrite()
        {
            // we don't have a file path for HTTP storages
            throw new ReadOnlyStorageException();
        }
        protected override StorageData LoadData()
        {
            // Checked first so an offline host fails fast instead of waiting on the request.
            if (!RhinoCode.IsWebConnected())
            {
                throw new StorageException($"Error fetching {Uri}");
            }

            try
            {
                // EnsureSuccessStatusCode throws for any non-2xx status; that error and any
                // network error are wrapped below with the URI in the message.
                return new StorageData(SendRequest(Host, HttpMethod.Get, Uri).EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync().Result);
            }
            catch (Exception e)
            {
                throw new StorageException($"Error fetching {Uri}", e);
            }
        }
        protected override void StoreData(StorageData data)
        {
            throw new ReadOnlyStorageException();
        }
    }
}
