/*
 * Storage entry that adopts the given spec when it shares the code's language family and then
 * builds code with it; otherwise it keeps and builds with the code's own spec.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Languages;

public sealed class LibraryEntry : StorageEntry
{
    private readonly bool _overridenSpec;
    public override Code CreateCode()
    {
        if (_overridenSpec)
        {
            return CreateCode(LanguageSpec);
        }
        return base.CreateCode();
    }
    public LibraryEntry(ICode code, LanguageSpec spec) : base(code)
    {
        _overridenSpec = code.LanguageSpec.Taxon.Family == spec.Taxon.Family;
        LanguageSpec = _overridenSpec ? spec : code.LanguageSpec;
    }
}
