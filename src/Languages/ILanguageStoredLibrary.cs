/*
 * Extends a language library with conversions against a base Uri; ToRelativeLibrary and
 * ToAbsoluteLibrary each return a stored library rather than changing the receiver's type.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Serialization;
using System;
using ConvertEnumerable = System.Linq.Enumerable;

namespace Rhino.Runtime.Code.Languages
{
    public interface ILanguageStoredLibrary : ILanguageLibrary
    {
        ILanguageStoredLibrary ToRelativeLibrary(Uri baseUri);
        ILanguageStoredLibrary ToAbsoluteLibrary(Uri baseUri);
    }
}
