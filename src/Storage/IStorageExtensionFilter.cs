/*
 * Extends a storage filter with a list of extensions and with matching by title or Uri, beside
 * matching by storage.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Storage
{
    public interface IStorageExtensionFilter : IStorageFilter
    {
        IEnumerable<string> Extensions { get; }
        bool Matches(string title);
        bool Matches(Uri uri);
    }
}
