/*
 * Declares what a scripting language exposes: its identity, options, capabilities, readiness
 * status and the storage filters it recognizes. It also declares factories for code objects and
 * libraries, plus access to its runtime, environment and editor support. A caller resolves a
 * LanguageSpec for a code either through TryGetSpec, which returns a bool and hands the spec out,
 * or through GetSpec.
 */
using System.Collections.Generic;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Storage;
using System;

namespace Rhino.Runtime.Code.Languages
{
    public interface ILanguage : IEquatable<ILanguage>
    {
        LanguageIdentity Id { get; }
        LanguageOptions Options { get; }
        LanguageCapabilities Capabilities { get; }
        ILanguageStatus Status { get; }
        IEnumerable<IStorageFilter> StorageFilters { get; }
        bool TryGetSpec(ICode code, out LanguageSpec languageSpec);
        LanguageSpec GetSpec(ICode code);
        /// <summary>
        /// The CreateCode overloads pair an optional Guid with one source: text, a Uri, an
        /// IStorage, a StorageState, a StageStorage or an existing ICode. The Uri, IStorage and
        /// StorageState forms also accept an ICodeStorageSerializer.
        /// </summary>
        Code CreateCode();
        Code CreateCode(Guid id);
        Code CreateCode(ICode code);
        Code CreateCode(string text);
        Code CreateCode(Guid id, string text);
        Code CreateCode(Uri uri);
        Code CreateCode(Uri uri, ICodeStorageSerializer serializer);
        Code CreateCode(Guid id, Uri uri);
        Code CreateCode(Guid id, Uri uri, ICodeStorageSerializer serializer);
        Code CreateCode(IStorage storage);
        Code CreateCode(IStorage storage, ICodeStorageSerializer serializer);
        Code CreateCode(Guid id, IStorage storage);
        Code CreateCode(Guid id, IStorage storage, ICodeStorageSerializer serializer);
        Code CreateCode(Guid id, StorageState storageState);
        Code CreateCode(Guid id, StorageState storageState, ICodeStorageSerializer serializer);
        Code CreateCode(StageStorage stageStorage);
        Code CreateCode(Guid id, StageStorage stageStorage);
        /// <summary>
        /// The argument type picks the library kind: a Uri yields a LanguageLibrary, while a name
        /// yields a LanguageSourceLibrary.
        /// </summary>
        LanguageLibrary CreateLibrary(Uri uri);
        LanguageSourceLibrary CreateLibrary(string name);
        IRuntime Runtime { get; }
        IEnvirons Environs { get; }
        ISupport Support { get; }
    }
}
