/*
 * Pairs a storage filter with Specify, which returns a bool and hands out a LanguageSpec for a
 * code.
 */
using Rhino.Runtime.Code.Storage;
using System;

namespace Rhino.Runtime.Code.Languages
{
    public interface ILanguageSpecifier : IStorageFilter, IEquatable<ILanguageSpecifier>
    {
        bool Specify(ICode code, out LanguageSpec languageSpec);
    }
}
