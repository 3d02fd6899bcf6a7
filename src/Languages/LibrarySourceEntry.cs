/*
 * Source code built from another code but carrying a library's language spec, plus optionally a
 * URI rebased by the owning library.
 */
using System;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Languages;

public sealed class LibrarySourceEntry : SourceCode
{
    [DataConstructor]
    private LibrarySourceEntry() { }
    public LibrarySourceEntry(ICode code, LanguageSpec languageSpec) : base(code)
    {
        LanguageSpec = languageSpec;
    }
    public LibrarySourceEntry(ICode code, LanguageSpec languageSpec, Uri uri) : base(code)
    {
        LanguageSpec = languageSpec;
        Uri = uri;
    }
}
