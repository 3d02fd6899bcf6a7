/*
 * Shared base for a language that produces code objects of type TCode. Every CreateCode overload
 * starts from the abstract CreateCode() and then sets an id or text, or loads content from a URI,
 * storage, storage state or stage storage; the explicit ILanguage members forward to these typed
 * versions. A nested status object tracks readiness and lets callers block until progress
 * completes. Runtime, Environs and Support fall back lazily to placeholder or default objects
 * unless overridden, and equality and hashing follow Id alone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Languages
{
  public abstract class Language<TCode> : ILanguage, IEquatable<ILanguage>
    where TCode : Code
  {
    /// <summary>
    /// Status shared between the language and anyone waiting on it; a manual-reset event mirrors
    /// whether progress is complete, so waiters can block on it.
    /// </summary>
    protected sealed class LanguageStatus : ProgressStatus<ILanguage>, ILanguageStatus
    {
      /// <summary>
      /// Starts unsignaled; OnStateChanged sets it on completion and resets it on any other state,
      /// so later waits block again once state leaves completion.
      /// </summary>
      private readonly ManualResetEvent _isReady = new ManualResetEvent(false);
      /// <summary>
      /// True only when the current progress object is a wait state that reports it is waiting.
      /// </summary>
      public bool IsWaiting => Progress is IProgressWaitState waitState && waitState.IsWaiting;
      public event LanguageStatusEventHandler StatusChanged;
      /// <summary>
      /// Blocks the calling thread with no timeout until the ready event is set, and never returns
      /// false.
      /// </summary>
      public bool WaitReady()
      {
        if (IsComplete)
          return true;

        _isReady.WaitOne();
        return true;
      }
      /// <summary>
      /// Runs the same blocking wait on a thread-pool task, so the caller can await instead of
      /// blocking.
      /// </summary>
      public async Task<bool> WaitReadyAsync()
      {
        if (IsReady)
          return true;

        await Task.Run(_isReady.WaitOne);
        return true;
      }

      public LanguageStatus(ILanguage lang) : base(lang) { }

      /// <summary>
      /// Installs the wait state as current progress before waiting, so IsWaiting reflects it
      /// during the wait; it then blocks in Wait and returns its Result.
      /// </summary>
      public TResult BeginWait<TResult>(ProgressWaitState<TResult> waitState)
      {
        Progress = waitState;
        waitState.Wait();
        return waitState.Result;
      }

      /// <summary>
      /// The event is updated before StatusChanged fires, so a handler that calls WaitReady on a
      /// completed state returns at once; the owning language is passed as sender.
      /// </summary>
      protected override void OnStateChanged(ProgressChangedEventArgs args)
      {
        if (IsComplete)
          _isReady.Set();
        else
          _isReady.Reset();

        StatusChanged?.Invoke(m_owner, args);
        base.OnStateChanged(args);
      }
    }

    public abstract LanguageIdentity Id { get; }

    /// <summary>
    /// Defaults to executable, traceable and text-editable unless a subclass overrides it.
    /// </summary>
    public virtual LanguageCapabilities Capabilities { get; } = LanguageCapabilities.ExecutableTracableText;

    public abstract IEnumerable<IStorageFilter> StorageFilters { get; }

    /// <summary>
    /// Status is created here, so it already exists before any subclass constructor body runs.
    /// </summary>
    public Language() : base()
    {
      Status = new LanguageStatus(this);
    }

    public abstract TCode CreateCode();
    public abstract LanguageLibrary CreateLibrary(Uri uri);
    public abstract LanguageSourceLibrary CreateLibrary(string name);

    /// <summary>
    /// Has no initializer, so it stays null unless overridden.
    /// </summary>
    public virtual LanguageOptions Options { get; }
    /// <summary>
    /// Both spec lookups go through the global specifier registry, not through this language.
    /// </summary>
    public bool TryGetSpec(ICode code, out LanguageSpec spec) => RhinoCode.Languages.Specifiers.TryGetSpec(code, out spec);
    public LanguageSpec GetSpec(ICode code) => RhinoCode.Languages.Specifiers.GetSpec(code);

    ILanguageStatus ILanguage.Status => Status;
    protected LanguageStatus Status { get; }


    Code ILanguage.CreateCode() => CreateCode();
    Code ILanguage.CreateCode(Guid id) => CreateCode(id);
    /// <summary>
    /// Builds a fresh code object and stamps the given id on it; the id-taking overloads below
    /// build on this.
    /// </summary>
    public TCode CreateCode(Guid id)
    {
      TCode code = CreateCode();
      code.Id = id;
      return code;
    }

    Code ILanguage.CreateCode(ICode code) => CreateCode(code);
    /// <summary>
    /// Copies an existing code object. Storage at its Uri is tried first and its text second;
    /// CodeException is thrown only when both fail. Title and text are then applied from the source
    /// only when it has them, while environ and params are applied every time.
    /// </summary>
    public TCode CreateCode(ICode code)
    {
      if (!TryCreateCodeFromStorage(code.Id, code.Uri, out TCode codeFromStorage))
        if (!TryCreateCodeFromText(code.Id, code.Text, out codeFromStorage))
          throw new CodeException($"Failed to create code from {code}");

      if (code.HasTitle())
        codeFromStorage.SetTitle(code);
      if (code.HasText())
        codeFromStorage.SetText(code);
      codeFromStorage.SetEnviron(code);
      codeFromStorage.SetParams(code);

      return codeFromStorage;
    }

    Code ILanguage.CreateCode(string text) => CreateCode(text);
    public virtual TCode CreateCode(string text)
    {
      TCode code = CreateCode();
      code.Text.Set(text);
      return code;
    }
    Code ILanguage.CreateCode(Guid id, string text) => CreateCode(id, text);
    /// <summary>
    /// The id is set first through CreateCode(Guid), then the text.
    /// </summary>
    public virtual TCode CreateCode(Guid id, string text)
    {
      TCode code = CreateCode(id);
      code.Text.Set(text);
      return code;
    }

    Code ILanguage.CreateCode(Uri uri) => CreateCode(uri);
    /// <summary>
    /// Resolves the URI to storage with GetStorage and loads it into a new code object; the
    /// serializer overloads pass a specific serializer to Load.
    /// </summary>
    public virtual TCode CreateCode(Uri uri)
    {
      TCode code = CreateCode();
      code.Load(uri.GetStorage());
      return code;
    }
    Code ILanguage.CreateCode(Uri uri, ICodeStorageSerializer serializer) => CreateCode(uri, serializer);
    public virtual TCode CreateCode(Uri uri, ICodeStorageSerializer serializer)
    {
      TCode code = CreateCode();
      code.Load(uri.GetStorage(), serializer);
      return code;
    }

    Code ILanguage.CreateCode(Guid id, Uri uri) => CreateCode(id, uri);
    public virtual TCode CreateCode(Guid id, Uri uri)
    {
      TCode code = CreateCode(id);
      code.Load(uri.GetStorage());
      return code;
    }
    Code ILanguage.CreateCode(Guid id, Uri uri, ICodeStorageSerializer serializer) => CreateCode(id, uri, serializer);
    public virtual TCode CreateCode(Guid id, Uri uri, ICodeStorageSerializer serializer)
    {
      TCode code = CreateCode(id);
      code.Load(uri.GetStorage(), serializer);
      return code;
    }

    Code ILanguage.CreateCode(IStorage storage) => CreateCode(storage);
    public virtual TCode CreateCode(IStorage storage)
    {
      TCode code = CreateCode();
      code.Load(storage);
      return code;
    }
    Code ILanguage.CreateCode(IStorage storage, ICodeStorageSerializer serializer) => CreateCode(storage, serializer);
    public virtual TCode CreateCode(IStorage storage, ICodeStorageSerializer serializer)
    {
      TCode code = CreateCode();
      code.Load(storage, serializer);
      return code;
    }

    Code ILanguage.CreateCode(Guid id, IStorage storage) => CreateCode(id, storage);
    public virtual TCode CreateCode(Guid id, IStorage storage)
    {
      TCode code = CreateCode(id);
      code.Load(storage);
      return code;
    }
    Code ILanguage.CreateCode(Guid id, IStorage storage, ICodeStorageSerializer serializer) => CreateCode(id, storage, serializer);
    public virtual TCode CreateCode(Guid id, IStorage storage, ICodeStorageSerializer serializer)
    {
      TCode code = CreateCode(id);
      code.Load(storage, serializer);
      return code;
    }

    Code ILanguage.CreateCode(Guid id, StorageState storageState) => CreateCode(id, storageState);
    public virtual TCode CreateCode(Guid id, StorageState storageState)
    {
      TCode code = CreateCode(id);
      code.Load(storageState);
      return code;
    }
    Code ILanguage.CreateCode(Guid id, StorageState storageState, ICodeStorageSerializer serializer) => CreateCode(id, storageState, serializer);
    public virtual TCode CreateCode(Guid id, StorageState storageState, ICodeStorageSerializer serializer)
    {
      TCode code = CreateCode(id);
      code.Load(storageState, serializer);
      return code;
    }

    Code ILanguage.CreateCode(StageStorage stageStorage) => CreateCode(stageStorage);
    /// <summary>
    /// Stage storage is applied with UnStage rather than Load.
    /// </summary>
    public virtual TCode CreateCode(StageStorage stageStorage)
    {
      TCode code = CreateCode();
      code.UnStage(stageStorage);
      return code;
    }
    Code ILanguage.CreateCode(Guid id, StageStorage stageStorage) => CreateCode(id, stageStorage);
    public virtual TCode CreateCode(Guid id, StageStorage stageStorage)
    {
      TCode code = CreateCode(id);
      code.UnStage(stageStorage);
      return code;
    }

    /// <summary>
    /// Returns false without trying when uri is null; any exception from resolving or loading is
    /// swallowed, so the caller can fall back to text.
    /// </summary>
    private bool TryCreateCodeFromStorage(Guid id, Uri uri, out TCode code)
    {
      code = null;
      if (uri != null)
      {
        try
        {
          code = CreateCode(id, uri.GetStorage());
          return true;
        }
        catch { }
      }
      return false;
    }
    /// <summary>
    /// Any exception from building code out of text is swallowed and reported as false.
    /// </summary>
    private bool TryCreateCodeFromText(Guid id, string text, out TCode code)
    {
      code = null;
      try
      {
        code = CreateCode(id, text);
        return true;
      }
      catch
      {
      }
      return false;
    }

    #region Language environment interfaces
    /// <summary>
    /// Created on first access and kept; a subclass can override this to supply a working runtime.
    /// </summary>
    public virtual IRuntime Runtime
    {
      get
      {
        if (_runtime == null)
          _runtime = new NoRuntime();
        return _runtime;
      }
    }
    private IRuntime _runtime;

    /// <summary>
    /// Placeholder runtime. Most package, assembly and marshalling members throw
    /// NotImplementedException, while Reload and Reset do nothing. QueryPackages yields an empty
    /// sequence, and CanMarsh and CanMarshLists stay false.
    /// </summary>
    private sealed class NoRuntime : Runtime
    {
      public override CultureInfo CurrentCulture { get; set; }
      public override string AddPackage(RuntimePackage package)
      {
        throw new NotImplementedException();
      }
      public override void Reload()
      {
      }
      public override void Reset()
      {
      }
      public override IEnumerable<Assembly> GetGeneratedAssemblies()
      {
        throw new NotImplementedException();
      }
      public override bool Contains(PackageSpec pkgSpec)
      {
        throw new NotImplementedException();
      }
      public override IPackage QueryPackage(PackageSpec pkgSpec)
      {
        throw new NotImplementedException();
      }
      public override IEnumerable<IPackage> QueryPackages()
      {
        return Enumerable.Empty<IPackage>();
      }
      public override IEnumerable<IPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs)
      {
        throw new NotImplementedException();
      }
      public override IEnumerable<IPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress)
      {
        throw new NotImplementedException();
      }
      public override IPackage AddPackage(PackageSpec pkgSpec)
      {
        throw new NotImplementedException();
      }
      public override IPackage AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress)
      {
        throw new NotImplementedException();
      }
      public override IEnumerable<IPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs)
      {
        throw new NotImplementedException();
      }
      public override IEnumerable<IPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress)
      {
        throw new NotImplementedException();
      }
      public override IPackage RemovePackage(PackageSpec pkgSpec)
      {
        throw new NotImplementedException();
      }
      public override IPackage RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress)
      {
        throw new NotImplementedException();
      }
      public override bool CanMarsh { get; }
      public override bool CanMarshLists { get; }
      public override object Marsh(ConvertDirection direction, object value)
      {
        throw new NotImplementedException();
      }
      public override IParamValueMarshaller CreateListMarshaller()
      {
        throw new NotImplementedException();
      }
      public override IParamValueMarshaller CreateListMarshaller(IParamValueConverter itemConverter)
      {
        throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Defaults to the user NuGet environs on first access.
    /// </summary>
    public virtual IEnvirons Environs
    {
      get
      {
        if (_environ == null)
          _environ = NuGetEnvirons.User;
        return _environ;
      }
    }
    private IEnvirons _environ;
    /// <summary>
    /// Falls back to a support object that declares no capabilities.
    /// </summary>
    public virtual ISupport Support
    {
      get
      {
        if (_support == null)
          _support = new NoSupport();
        return _support;
      }
    }
    private ISupport _support;

    private sealed class NoSupport : LanguageSupport<TCode>
    {
      public override SupportCapabilities Capabilities { get; } = SupportCapabilities.None;
    }
    #endregion

    #region Generic Hash
    /// <summary>
    /// Equality and hashing use only Id, so two language instances with the same identity act as
    /// the same key.
    /// </summary>
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]

    public bool Equals(ILanguage other) => Id.Equals(other.Id);
    public override bool Equals(object obj) => Equals(obj as ILanguage);
    public override int GetHashCode() => Id.GetHashCode();
    #endregion
  }
}
