/*
 * Base class for a code project that keeps its code items in a library of shelves keyed by path,
 * and adds identity, settings, libraries, resources, staging, persistent storage and build/publish
 * entry points. The non-generic IProject members check argument types and forward to the typed
 * members, converting foreign code through CreateCode. Persistence goes through the abstract
 * Write(StorageState, context) and Read(StorageState). Staging keeps a scratch copy in
 * StageStorage, while Store and Load use an IStorage that becomes Storage once stored to or loaded
 * from, raising StorageSet. Both status properties re-serialize the project and compare its
 * signature with the saved one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Platform;

namespace Rhino.Runtime.Code.Projects
{
  public abstract class Project<TCode, TPath, TIdentity, TSettings, TLibraries, TResources> : Library<ProjectShelf<TCode, TPath>, LibraryFilter, TPath, TCode>, IProject
    where TCode : ProjectCode
    where TPath : ProjectPath
    where TIdentity : ProjectIdentity, new()
    where TSettings : ProjectSettings, new()
    where TLibraries : ProjectLibraries, new()
    where TResources : ProjectResources, new()
  {
    #region Fields

    /// <summary>
    /// Backing field for Id; every constructor assigns Id through its setter, so Base is derived
    /// during construction.
    /// </summary>
    private Guid _id = Guid.Empty;
    /// <summary>
    /// Libraries and resources start as empty instances, so neither property is null before any
    /// read.
    /// </summary>
    private TLibraries _plibraries = new TLibraries();
    private TResources _presources = new TResources();

    #endregion

    #region Constructors

    /// <summary>
    /// Parameterless constructor used for deserialization; the fresh Guid gives Base a value until
    /// ReadId replaces the Id.
    /// </summary>
    [DataConstructor]
    protected Project() 
    {
      Id = Guid.NewGuid();
    }

    protected Project(Guid id)
    {
      Id = id;
    }

    /// <summary>
    /// Seeds the code set with a copy of the given codes; duplicates collapse according to TCode's
    /// equality.
    /// </summary>
    protected Project(Guid id, IEnumerable<TCode> codes)
    {
      Id = id;
      m_codes = new HashSet<TCode>(codes);
    }

    #endregion

    #region Public Properties

    public Guid Id
    {
      get => _id;
      // Setting the Id also recomputes Base, so the two stay in step. Example: Id
      // 3f2504e0-4f89-11d3-9a0c-0305e82c3301 gives
      // "projects/3f2504e0-4f89-11d3-9a0c-0305e82c3301/" under RhinoCode.Base. The trailing slash
      // makes relative URIs resolve inside that folder.
      protected set
      {
        _id = value;
        Base = new Uri(RhinoCode.Base, "projects/" + Id.ToString().ToLower() + "/");
      }
    }

    ProjectIdentity IProject.Identity
    {
      get { return Identity; }
    }

    public abstract TIdentity Identity { get; protected set; }

    ProjectSettings IProject.Settings
    {
      get { return Settings; }
    }

    public abstract TSettings Settings { get; protected set; }

    public abstract IProjectServer Server { get; }

    #endregion

    #region IProject Members

    public event ProjectEventHandler<ProjectLibrariesSetEventArgs> LibrariesSet;

    ProjectLibraries IProject.Libraries
    {
      get { return Libraries; }
    }

    public TLibraries Libraries
    {
      get { return _plibraries; }
      // Assigning a value that compares equal does nothing and raises no event. Otherwise the
      // field is replaced before LibrariesSet fires, so handlers see the new value on the project
      // and the old one in the event args.
      protected set
      {
        if (_plibraries == value)
          return;

        var prev = _plibraries;
        _plibraries = value;
        LibrariesSet?.Invoke(this, new ProjectLibrariesSetEventArgs(prev));
      }
    }

    public event ProjectEventHandler<ProjectResourcesSetEventArgs> ResourcesSet;
    
    ProjectResources IProject.Resources
    {
      get { return Resources; }
    }

    public TResources Resources
    {
      get { return _presources; }
      // Same pattern as Libraries: equal values are ignored, and ResourcesSet fires after the
      // field changes, carrying the previous value.
      protected set
      {
        if (_presources == value)
          return;

        var prev = _presources;
        _presources = value;
        ResourcesSet?.Invoke(this, new ProjectResourcesSetEventArgs(prev));
      }
    }

    /// <summary>
    /// Code of a foreign type is converted with CreateCode before the typed Add, so callers through
    /// IProject may pass any ICode.
    /// </summary>
    ProjectCode IProject.Add(ICode code)
    {
      if (code is TCode typedCode)
        return Add(typedCode);

      return Add(CreateCode(code));
    }
    
    public abstract TCode Add(TCode code);

    /// <summary>
    /// Unlike code, paths are never converted: a path of another project type throws
    /// ArgumentTypeException.
    /// </summary>
    bool IProject.Remove(ProjectPath path)
    {
      if (path is TPath typedPath)
        return Remove(typedPath);

      throw new ArgumentTypeException(nameof(path), typeof(TPath));
    }

    public abstract bool Remove(TPath path);

    ProjectCode IProject.Add(ProjectPath path, ICode code)
    {
      if (path is TPath typedPath)
      {
        if (code is TCode typedCode)
          return Add(typedPath, typedCode);

        return Add(typedPath, CreateCode(code));
      }

      throw new ArgumentTypeException(nameof(path), typeof(TPath));
    }

    public abstract TCode Add(TPath path, TCode code);
    
    ProjectCode IProject.Remove(Guid id)
    {
      return Remove(id);
    }

    /// <summary>
    /// The code is looked up before it is removed, so the caller gets back the item that was there.
    /// LockAndRemove performs the removal itself.
    /// </summary>
    public TCode Remove(Guid id)
    {
      var code = Find(id);
      LockAndRemove(id);

      return code;
    }

    /// <summary>
    /// Only TCode instances can be found by code; any other ICode throws instead of being
    /// converted.
    /// </summary>
    ProjectCode IProject.Find(ICode code)
    {
      if (code is TCode typedCode)
        return Find(typedCode);

      throw new ArgumentTypeException(nameof(code), typeof(TCode));
    }

    public TCode Find(TCode code)
    {
      return FindCode(code);
    }

    ProjectCode IProject.Find(Guid id)
    {
      return Find(id);
    }

    public TCode Find(Guid id)
    {
      return FindCode(id);
    }

    IEnumerable<ProjectPath> IProject.GetPaths()
    {
      return GetPaths();
    }

    IEnumerable<ProjectCode> IProject.GetCodes()
    {
      return GetCodes();
    }

    IEnumerable<ProjectCode> IProject.GetCodes(ProjectPath path)
    {
      if (path is TPath typedPath)
      {
        return GetCodes(typedPath);
      }

      throw new ArgumentTypeException(nameof(path), typeof(TPath));
    }

    /// <summary>
    /// Hides the base Traverse to expose the shelf as IProjectShelf; the path overload applies the
    /// same TPath check as the other IProject members.
    /// </summary>
    public virtual new IProjectShelf Traverse()
    {
      return base.Traverse();
    }

    public virtual new IProjectShelf Traverse(ProjectPath path)
    {
      if (path is TPath typedPath)
      {
        return base.Traverse(typedPath);
      }

      throw new ArgumentTypeException(nameof(path), typeof(TPath));
    }

    /// <summary>
    /// Converts an arbitrary ICode into this project's code type; both IProject.Add overloads use
    /// it when the argument is not already a TCode.
    /// </summary>
    protected abstract TCode CreateCode(ICode code);

    #endregion

    #region ILibrary Members

    /// <summary>
    /// Sealed, so every shelf in a project is a ProjectShelf built from the path, its child paths
    /// and its codes.
    /// </summary>
    protected sealed override ProjectShelf<TCode, TPath> CreateShelf(TPath path, IEnumerable<TPath> paths, IEnumerable<TCode> codes)
    {
      return new ProjectShelf<TCode, TPath>(path, paths, codes);
    }

    /// <summary>
    /// A change to a single code is reported as a change to the whole library.
    /// </summary>
    protected virtual void OnCodeChanged(Guid id)
    {
      OnLibraryChanged();
    }

    #endregion

    #region Stage

    /// <summary>
    /// Loads the staged state and serializes the project against it with the signature-check
    /// context. Matching signatures mean the stage still reflects the project; any mismatch reports
    /// Expired.
    /// </summary>
    public StageStatus StoredStageStatus
    {
      get
      {
        var state = StageStorage.Load();
        var data = Write(state, StorableSerializerContext.StageSignatureCheck);
        return data.Signature == state.Data.Signature ? StageStatus.Current : StageStatus.Expired;
      }
    }

    /// <summary>
    /// Serializes against the stage's last state and stores the result, then calls OnStaged; the
    /// hook runs only if storing did not throw.
    /// </summary>
    public void Stage()
    {
      StageStorage.Store(Write(StageStorage.LastState, StorableSerializerContext.Stage));
      OnStaged();
    }

    protected abstract StorageData Write(StorageState currentState, StorableSerializerContext context);

    /// <summary>
    /// A null stage storage is ignored. Otherwise it replaces StageStorage before reading, so later
    /// Stage calls also write to it.
    /// </summary>
    public void UnStage(StageStorage stageStorage)
    {
      if (stageStorage != null)
      {
        StageStorage = stageStorage;
        UnStage();
      }
    }

    /// <summary>
    /// Does nothing when no file exists at the URI's path, so a missing stage is not an error.
    /// </summary>
    public void UnStage(Uri stageStorageUri)
    {
      if (File.Exists(stageStorageUri.ToPath()))
        UnStage(new StageStorage(stageStorageUri));
    }

    /// <summary>
    /// Reads the staged state, then runs OnUnStaged before raising the library change, so
    /// subclasses can adjust state before listeners react.
    /// </summary>
    public void UnStage()
    {
      Read(StageStorage.Load());
      OnUnStaged();
      OnLibraryChanged();
    }

    protected abstract void Read(StorageState currentState);

    protected virtual void OnStaged()
    {
      // Do nothing by default.
    }

    protected virtual void OnUnStaged()
    {
      // Do nothing by default.
    }
    
    /// <summary>
    /// Starts with a default stage storage, so Stage and UnStage work without one being supplied.
    /// </summary>
    public StageStorage StageStorage { get; private set; } = new StageStorage();

    #endregion

    #region Store (shelf)

    public bool HasStorage
    {
      get { return Storage != null; }
    }

    /// <summary>
    /// The checks run in order. No storage gives NotStored, and an expired storage gives Expired. A
    /// state that cannot be loaded gives NotStored. Otherwise the project is re-serialized and
    /// compared by signature: Current on a match, Expired on a mismatch.
    /// </summary>
    public StorageStatus StoredStatus
    {
      get
      {
        if (Storage == null)
          return StorageStatus.NotStored;

        if (Storage.IsExpired)
          return StorageStatus.Expired;

        if (Storage.TryLoad(out var state))
        {
          var data = Write(state, StorableSerializerContext.StorageSignatureCheck);
          if (data.Signature == state.Data.Signature)
            return StorageStatus.Current;
        }
        else
        {
          return StorageStatus.NotStored;
        }

        return StorageStatus.Expired;
      }
    }

    public event ProjectEventHandler<ProjectStorageSetEventArgs> StorageSet;
    
    private IStorage _storage;
    public IStorage Storage
    {
      get { return _storage; }
      // StorageSet fires when storage goes from none to some, or when a previous storage is
      // replaced by a different one or by null. Assigning null over null, or the same instance
      // again, raises nothing.
      private set
      {
        var prev = _storage;
        _storage = value;

        if ((prev == null && value != null) ||
            (prev != null && prev != _storage))
        {
          OnStorageSet(new ProjectStorageSetEventArgs(prev));
        }
      }
    }

    public void Load()
    {
      if (Storage is { } storage)
        Load(storage);
      else
        throw new StorageMissingException();
    }

    /// <summary>
    /// The state is loaded and read before Storage is assigned, so if loading or reading throws,
    /// the project keeps its previous storage.
    /// </summary>
    public void Load(IStorage storage)
    {
      if (storage == null)
        throw new ArgumentNullException(nameof(storage));

      var state = storage.Load();
      Read(state);
      Storage = storage;
      OnLibraryChanged();
    }

    public bool TryLoad()
    {
      return Storage != null && TryLoad(Storage);
    }

    /// <summary>
    /// The null check is outside the try, so a null storage still throws; every other exception
    /// from Load is swallowed and reported as false.
    /// </summary>
    public bool TryLoad(IStorage storage)
    {
      if (storage == null)
        throw new ArgumentNullException(nameof(storage));

      try
      {
          Load(storage);
        return true;
      }
      catch
      { }

      return false;
    }

    /// <summary>
    /// Writes the given state back to the current storage first, then reads that same state into
    /// the project and signals the library change. Without a current storage it throws
    /// StorageMissingException.
    /// </summary>
    public void Restore(StorageState storageState)
    {
      if (storageState == null)
        throw new ArgumentNullException(nameof(storageState));

      if (Storage is { } storage)
      {
        storage.Restore(storageState);
        Read(storageState);
        OnLibraryChanged();
      }
      else
        throw new StorageMissingException();
    }

    public bool TryRestore(StorageState storageState)
    {
      if (storageState == null)
        throw new ArgumentNullException(nameof(storageState));

      try
      {
        Restore(storageState);
        return true;
      }
      catch
      { }

      return false;
    }

    public void Store()
    {
      if (Storage is { } storage)
        Store(storage);
      else
        throw new StorageMissingException();
    }

    /// <summary>
    /// All checks run before anything is written: a read-only storage throws, and so does a
    /// read-only filter. The filter is the first of the server's StorageFilters that matches the
    /// storage; with no match there is no filter check. Storage is assigned only after a successful
    /// write, raising StorageSet if it changed.
    /// </summary>
    public void Store(IStorage storage)
    {
      if (storage == null)
        throw new ArgumentNullException(nameof(storage));

      if (storage.IsReadOnly)
        throw new ReadOnlyStorageException();

      // Find and use the storage filter for this kind of storage
      var storageFilter = Server.StorageFilters.FirstOrDefault(f => f.Matches(storage));
      if (storageFilter is { IsReadOnly: true })
        throw CreateReadOnlyFilterException(storageFilter);

      storage.Store(Write(storage.LastState, StorableSerializerContext.Store));
      this.Storage = storage;
    }

    public bool TryStore()
    {
      return Storage != null && TryStore(Storage);
    }

    /// <summary>
    /// As with TryLoad, a null argument throws, while any failure inside Store returns false.
    /// </summary>
    public bool TryStore(IStorage storage)
    {
      if (storage == null)
        throw new ArgumentNullException(nameof(storage));

      try
      {
        Store(storage);
        return true;
      }
      catch
      { }

      return false;
    }

    /// <summary>
    /// Only detaches the storage, raising StorageSet if one was set; nothing is deleted.
    /// </summary>
    public void Unstore()
    {
      Storage = null;
    }

    /// <summary>
    /// The try catches exceptions thrown by StorageSet handlers.
    /// </summary>
    public bool TryUnstore()
    {
      try
      {
        Storage = null;
        return true;
      }
      catch
      { }

      return false;
    }

    /// <summary>
    /// Overridable, so subclasses can supply a more specific exception for a read-only filter.
    /// </summary>
    protected virtual ProjectReadOnlyStorageException CreateReadOnlyFilterException(IStorageFilter filter)
    {
      return new ProjectReadOnlyStorageException(filter);
    }

    protected virtual void OnStorageSet(ProjectStorageSetEventArgs args)
    {
      StorageSet?.Invoke(this, args);
    }

    #endregion

    #region Build

    /// <summary>
    /// Builds for the target chosen in Settings.
    /// </summary>
    public virtual void Build(Host host, IProgress<ProgressReport> progress)
    {
      Build(host, Settings.BuildTarget, progress);
    }

    public abstract IEnumerable<ProjectBuildTarget> BuildTargets { get; }

    public abstract void Build(Host host, ProjectBuildTarget target, IProgress<ProgressReport> progress);

    #endregion

    #region Publish

    /// <summary>
    /// Publishes to the target chosen in Settings.
    /// </summary>
    public virtual void Publish(Host host, IProgress<ProgressReport> progress)
    {
      Publish(host, Settings.PublishTarget, progress);
    }

    public abstract IEnumerable<ProjectPublishTarget> PublishTargets { get; }

    public abstract void Publish(Host host, ProjectPublishTarget target, IProgress<ProgressReport> progress);

    #endregion

    #region ISerializable Members

    /// <summary>
    /// Keys are read in the same order Write emits them. ReadId goes through the Id setter, so Base
    /// is recomputed from the stored id.
    /// </summary>
    public override void Read(IReader reader)
    {
      ReadId(reader, @"id");
      ReadIdentity(reader, @"identity");
      ReadSettings(reader, @"settings");
      ReadCodes(reader, @"codes");
      ReadLibraries(reader, @"libraries");
      ReadResources(reader, @"resources");
    }

    protected virtual void ReadId(IReader reader, string name)
    {
      Id = reader.ReadGuid(name);
    }

    protected virtual void ReadIdentity(IReader reader, string name)
    {
      Identity = reader.Read<TIdentity>(name);
    }

    protected virtual void ReadSettings(IReader reader, string name)
    {
      Settings = reader.Read<TSettings>(name);
    }

    /// <summary>
    /// A missing entry yields a new empty instance, which matches WriteLibraries leaving empty
    /// collections out. The setter raises LibrariesSet when the value differs.
    /// </summary>
    protected virtual void ReadLibraries(IReader reader, string name)
    {
      if (reader.TryRead(name, out TLibraries libraries))
        Libraries = libraries;
      else
        Libraries = new TLibraries();
    }

    /// <summary>
    /// Same rule as ReadLibraries, applied to resources.
    /// </summary>
    protected virtual void ReadResources(IReader reader, string name)
    {
      if (reader.TryRead(name, out TResources resources))
        Resources = resources;
      else
        Resources = new TResources();
    }

    public override void Write(IWriter writer)
    {
      WriteId(writer, @"id");
      WriteIdentity(writer, @"identity");
      WriteSettings(writer, @"settings");
      WriteCodes(writer, @"codes");
      WriteLibraries(writer, @"libraries");
      WriteResources(writer, @"resources");
    }

    protected virtual void WriteId(IWriter writer, string name)
    {
      writer.WriteGuid(name, Id);
    }

    protected virtual void WriteIdentity(IWriter writer, string name)
    {
      writer.Write(name, Identity);
    }

    protected virtual void WriteSettings(IWriter writer, string name)
    {
      writer.Write(name, Settings);
    }

    /// <summary>
    /// Empty libraries are left out of the output; ReadLibraries restores them as an empty
    /// instance.
    /// </summary>
    protected virtual void WriteLibraries(IWriter writer, string name)
    {
      if (Libraries.Any())
        writer.Write(name, Libraries);
    }

    /// <summary>
    /// Empty resources are omitted and read back as an empty instance.
    /// </summary>
    protected virtual void WriteResources(IWriter writer, string name)
    {
      if (Resources.Any())
        writer.Write(name, Resources);
    }

    #endregion
  }

  #region Events

  /// <summary>
  /// Event args for StorageSet; the previous storage passed to the base is null when storage is
  /// first set.
  /// </summary>
  public class ProjectStorageSetEventArgs : StorageSetEventArgs
  {
    public ProjectStorageSetEventArgs(IStorage prev)
      : base(prev)
    { }
  }

  /// <summary>
  /// Carries the previous libraries instance to LibrariesSet handlers; the resources class below
  /// does the same for ResourcesSet.
  /// </summary>
  public class ProjectLibrariesSetEventArgs : PropertySetEventArgs<ProjectLibraries>
  {
    public ProjectLibrariesSetEventArgs(ProjectLibraries prev)
      : base(prev)
    { }
  }

  public class ProjectResourcesSetEventArgs : PropertySetEventArgs<ProjectResources>
  {
    public ProjectResourcesSetEventArgs(ProjectResources prev)
      : base(prev)
    { }
  }

  #endregion
}
