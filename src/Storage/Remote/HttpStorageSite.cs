/*
 * Abstract base for storage sites that serve http and https by default, or the schemes a subclass
 * passes in. It claims any absolute URI whose scheme is listed, using the URI's base as baseUri,
 * and checks existence by asking RhinoCode whether the URI can be reached over the web.
 */
using System;
using System.Linq;
using Rhino.Runtime.Code.Platform;

namespace Rhino.Runtime.Code.Storage.Remote
{
    public abstract class HttpStorageSite : StorageSite<HttpStorage>
    {
        public Host Host { get; }

        protected HttpStorageSite(Host host) : base(new[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps })
        {
            Host = host;
        }
        protected HttpStorageSite(Host host, string[] schemes) : base(schemes)
        {
            Host = host;
        }

        /// <summary>
        /// Existence here means reachable over the web, not confirmed present on the server.
        /// </summary>
        public static bool Fetch(Uri uri)
        {
            return RhinoCode.IsWebConnected(uri.ToString());
        }

        public override bool IsBaseOf(Uri uri, out Uri baseUri)
        {
            baseUri = null;
            // Relative URIs are rejected before their scheme is read.
            if (uri.IsAbsoluteUri && Schemes.Contains(uri.Scheme))
            {
                baseUri = uri.GetBaseUri();
                return true;
            }
            return false;
        }
        public override bool Exists(Uri uri)
        {
            return Schemes.Contains(uri.Scheme) && Fetch(uri);
        }
    }
}
