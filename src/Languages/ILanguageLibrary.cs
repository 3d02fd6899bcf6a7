/*
 * Defines a language library that builds into a CompileReference, either through TryBuild, which
 * returns a bool and hands out the reference and a Diagnosis, or through Build. The DataSerializer
 * attribute names LanguageLibrarySerializer for these libraries, and ILanguageSourceLibrary adds
 * no members.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Diagnostics;
using System;
using ConvertEnumerable = System.Linq.Enumerable;

namespace Rhino.Runtime.Code.Languages
{
    [DataSerializer(typeof(LanguageLibrarySerializer))]
    public interface ILanguageLibrary : ILibrary, ISerializable, IEquatable<ILibrary>
    {
        string Name { get; }
        bool TryBuild(LibraryBuildContext context, out CompileReference reference, out Diagnosis diagnosis);
        CompileReference Build(LibraryBuildContext context);
        PackageSpecEntrySet QueryPackageSpecs();
    }

    public interface ILanguageSourceLibrary : ILanguageLibrary { }
}
