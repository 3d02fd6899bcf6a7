/*
 * Code is the abstract base for a piece of source in one language. It holds an identity (Id,
 * Title), text, parameters and an environ, and it persists itself either to an IStorage or to a
 * StageStorage through a replaceable ICodeStorageSerializer. Storing and staging both go through
 * Serializer.Write, and the stored and staged status checks compare the signature of freshly
 * written data with that of the loaded state. Run wraps package restore, compilation when not
 * cached, inspection, stream setup, input and output conversion and Execute inside a run group.
 * Each run group is keyed by context id in _runGroups together with the managed thread that began
 * it, so a second run with the same id, or from the same thread, is refused. Subclasses supply
 * compilation, caching, streams, tracing and execution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Inspection;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code
{
    public delegate void CodeEventHandler(Code code);
    public delegate void CodeEventHandler<TEventArgs>(Code code, TEventArgs args)
        where TEventArgs : EventArgs;

    /// <summary>
    /// Code implements this view; there, equality uses Id and ordering uses Title.
    /// </summary>
    public interface ICode : ISerializable, IEquatable<ICode>, IComparable<ICode>
    {
        Languages.LanguageSpec LanguageSpec { get; }

        Guid Id { get; }
        string Title { get; }

        string Text { get; }
        Uri Uri { get; }

        string EnvironId { get; }

        IEnumerable<Param> Inputs { get; }
        IEnumerable<Param> Outputs { get; }

        string Signature { get; }
    }

    public interface ICodeStorageSerializer : IStorableSerializer<Code>
    {
        CodeState Read(StorageState currentState, ICode code);
    }

    public abstract class Code : ICode, IStorable
    {
        public sealed class WrongCodeTypeException : Exception
        {
            public WrongCodeTypeException() : base("Code is not of the expected type") { }
        }

        /// <summary>
        /// The text container owned by a Code: each text change is raised as the code's
        /// TextChanged, read-only changes are ignored, and Transform always returns false with a
        /// null result, so text is never rewritten.
        /// </summary>
        sealed class CodeText : TextContainer
        {
            readonly Code _code;
            public CodeText(Code code) => _code = code;
            protected override void OnTextReadOnlyChanged() { }
            protected override void OnTextChanged(TextChange args) => _code.TextChanged?.Invoke(_code);
            protected override bool Transform(string text, out string xformed) { xformed = null; return false; }
        }

        sealed class CodeDiagnostics : DiagnosticSet { }

        // without a serializer of its own, a code's storage holds its text
        sealed class TextSerializer : CodeStorageSerializer<Code, CodeState>
        {
            /// <summary>
            /// This is a shared instance; Serializer starts as this, and the Load overloads fall
            /// back to it when given a null serializer.
            /// </summary>
            public static TextSerializer Default { get; } = new TextSerializer();

            /// <summary>
            /// Writes only the current text; the previous state and the context are not used.
            /// </summary>
            public override StorageData Write(Code code, StorageState currentState, StorableSerializerContext context) =>
                new StorageCharData(code.Text);

            /// <summary>
            /// Builds a CodeState from the stored characters but takes id, title, parameters and
            /// environ from the given code, without changing it. The signature is recomputed with
            /// the stored text, so it equals what Code.Signature would give once that text is
            /// loaded.
            /// </summary>
            public override CodeState Read(StorageState currentState, ICode code)
            {
                var text = currentState.Data.GetCharacters();
                return new CodeState(code.Id, code.LanguageSpec, code.Title, text, code.Uri, code.EnvironId, code.Inputs, code.Outputs,
                                     ComputeSignature(code.EnvironId, text, code.Inputs, code.Outputs));
            }

            /// <summary>
            /// Replaces only the text; every other property of the code is left as it is.
            /// </summary>
            public override void Read(Code code, StorageState currentState) =>
                code.Text.Set(currentState.Data.GetCharacters());
        }

        /// <summary>
        /// Maps each active run's context id to the managed thread id that began it; every access
        /// locks the dictionary itself.
        /// </summary>
        readonly Dictionary<ContextIdentity, int> _runGroups = new Dictionary<ContextIdentity, int>();
        string _title = string.Empty;
        IStorage _storage;
        StageStorage _stageStorage;

        protected Code(ILanguage language)
        {
            // A null language is refused, because LanguageSpec and the environ lookup both read
            // from it.
            Language = language ?? throw new ArgumentNullException(nameof(language));
            LanguageSpec = language.Id;
            // CodeText needs this instance to raise TextChanged, so it is created here.
            Text = new CodeText(this);
        }

        #region Identity and content
        public event CodeEventHandler TextChanged;
        public event CodeEventHandler<PropertySetEventArgs<string>> TitleSet;
        public event CodeEventHandler<StorageSetEventArgs> StorageSet;
        public event CodeEventHandler<PackagesRestoredEventArgs> PackagesRestored;

        public ILanguage Language { get; }
        public LanguageSpec LanguageSpec { get; }

        /// <summary>
        /// Each instance gets a fresh id; Read and internal code can replace it, and equality and
        /// hashing use only this value.
        /// </summary>
        public Guid Id { get; internal set; } = Guid.NewGuid();

        public string Title
        {
            get => _title;
            set
            {
                // Assigning an equal string returns without raising TitleSet; null is stored as an
                // empty string.
                if (_title == value)
                    return;

                var prev = _title;
                _title = value ?? string.Empty;
                // The event args carry the previous title; the new one is read from the code.
                TitleSet?.Invoke(this, new PropertySetEventArgs<string>(prev));
            }
        }

        public TextContainer Text { get; }
        /// <summary>
        /// ICode.Text is a string, so the container is converted through its conversion to string.
        /// </summary>
        string ICode.Text => Text;

        public Uri Uri { get; protected set; }

        public string EnvironId { get; protected set; } = string.Empty;
        public IEnviron Environ { get; protected set; }

        public IEnumerable<Param> Inputs { get; protected set; } = Array.Empty<Param>();
        public IEnumerable<Param> Outputs { get; protected set; } = Array.Empty<Param>();

        /// <summary>
        /// Recomputed on each read from the environ id, the text and the signatures of both
        /// parameter sets, so it tracks changes to any of the four.
        /// </summary>
        public string Signature => ComputeSignature(EnvironId, Text, Inputs, Outputs);

        public DiagnosticSet Diagnostics { get; } = new CodeDiagnostics();

        /// <summary>
        /// Decides what storage and staging hold; by default that is only the text.
        /// </summary>
        public ICodeStorageSerializer Serializer { get; protected set; } = TextSerializer.Default;

        public IDebugControls DebugControls { get; set; }
        public IProfiler Profiler { get; set; }

        public void SetTitle(ICode code) => Title = code.Title;
        public void SetText(ICode code) => Text.Set(code.Text);
        public void SetParams(ICode code)
        {
            // ToArray copies the parameters, so later changes to the source's sequences do not
            // reach this code; null sequences become empty arrays.
            Inputs = code.Inputs?.ToArray() ?? Array.Empty<Param>();
            Outputs = code.Outputs?.ToArray() ?? Array.Empty<Param>();
        }
        public void SetEnviron(ICode code) => SetEnviron(code.EnvironId);

        /// <summary>
        /// Null becomes empty. An empty id clears Environ; otherwise the id is looked up in the
        /// language's environs, and Environ stays null when the language has none.
        /// </summary>
        void SetEnviron(string environId)
        {
            EnvironId = environId ?? string.Empty;
            Environ = string.IsNullOrEmpty(EnvironId) ? null : Language.Environs?.OfIdentity(EnvironId);
        }

        /// <summary>
        /// Concatenates the environ id, the text and both parameter-set signatures into one string
        /// and passes it to the routine used for stored character data, so equal inputs give equal
        /// signatures.
        /// </summary>
        static string ComputeSignature(string environId, string text, IEnumerable<Param> inputs, IEnumerable<Param> outputs)
        {
            var src = new StringBuilder();
            src.Append(environId);
            src.Append(text);
            src.Append(ParamSet<Param>.ComputeSignature(inputs));
            src.Append(ParamSet<Param>.ComputeSignature(outputs));
            return StorageCharData.ComputeSignature(src.ToString());
        }

        /// <summary>
        /// Orders by Title with an ordinal comparison, and a null other sorts first. Two codes with
        /// equal titles compare as 0 even when Equals, which uses Id, says they differ.
        /// </summary>
        public int CompareTo(ICode other)
        {
            if (other is null) return 1;
            return string.Compare(Title, other.Title, StringComparison.Ordinal);
        }

        /// <summary>
        /// Only Id counts, so two codes with different text but the same id are equal and share a
        /// hash code.
        /// </summary>
        public bool Equals(ICode other) => other is not null && Id == other.Id;
        public override bool Equals(object obj) => Equals(obj as ICode);
        public override int GetHashCode() => Id.GetHashCode();

        public override string ToString()
        {
            // An untitled code shows its Id instead. For example, the title Main with no Uri gives
            // "Main" in quotes, and with a Uri the Uri is appended after " @ ".
            string cand = string.IsNullOrEmpty(Title) ? $"{Id}" : Title;
            return Uri is null ? $"\"{cand}\"" : $"\"{cand}\" @ {Uri}";
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Each field is applied only when its key is present, so missing keys keep the current
        /// values. Text is stored as base64 characters and decoded here, and environId goes through
        /// SetEnviron so that Environ is resolved as well. The language entry that Write emits is
        /// not read back, because LanguageSpec is fixed by the constructor.
        /// </summary>
        public virtual void Read(IReader reader)
        {
            if (reader.TryReadGuid("id", out var id)) Id = id;
            if (reader.TryReadString("title", out string title)) Title = title;
            if (reader.TryReadString("text", out string text)) Text.Set(StorageCharData.StringFromBase64Chars(text, null));
            if (reader.TryReadUri("uri", out Uri uri)) Uri = uri;
            if (reader.TryReadString("environId", out string environId)) SetEnviron(environId);
            if (reader.TryReadArray("inputs", out Param[] inputs)) Inputs = inputs;
            if (reader.TryReadArray("outputs", out Param[] outputs)) Outputs = outputs;
        }

        /// <summary>
        /// Id and language are always written; the other fields only when their Has checks return
        /// true, so Read keeps its current values for the fields left out.
        /// </summary>
        public virtual void Write(IWriter writer)
        {
            writer.WriteGuid("id", Id);
            writer.Write("language", LanguageSpec);
            if (this.HasTitle()) writer.WriteString("title", Title);
            if (this.HasText()) writer.WriteString("text", StorageCharData.ToBase64(Text));
            if (this.HasUri()) writer.WriteUri("uri", Uri);
            if (this.HasEnvironId()) writer.WriteString("environId", EnvironId);
            if (this.HasInputs()) writer.WriteArray("inputs", Inputs);
            if (this.HasOutputs()) writer.WriteArray("outputs", Outputs);
        }
        #endregion

        #region Stage
        /// <summary>
        /// Created on first access, unless UnStage(StageStorage) has already supplied one.
        /// </summary>
        public StageStorage StageStorage => _stageStorage ??= new StageStorage();

        /// <summary>
        /// Writes the current code with the serializer and compares the result with the last staged
        /// data: equal signatures give Current, and anything else gives Expired.
        /// </summary>
        public StageStatus StoredStageStatus
        {
            get
            {
                var state = StageStorage.Load();
                var data = Serializer.Write(this, state, StorableSerializerContext.StageSignatureCheck);
                return data.Signature == state.Data.Signature ? StageStatus.Current : StageStatus.Expired;
            }
        }

        /// <summary>
        /// The serializer receives the previous staged state before the result is stored.
        /// </summary>
        public void Stage() =>
            StageStorage.Store(Serializer.Write(this, StageStorage.LastState, StorableSerializerContext.Stage));

        /// <summary>
        /// A null storage is ignored. Otherwise it replaces the current stage storage before being
        /// read, so later Stage calls write there too.
        /// </summary>
        public void UnStage(StageStorage stageStorage)
        {
            if (stageStorage != null)
            {
                _stageStorage = stageStorage;
                UnStage();
            }
        }

        public void UnStage(Uri stageStorageUri) => UnStage(new StageStorage(stageStorageUri));

        public void UnStage() => Serializer.Read(this, StageStorage.Load());
        #endregion

        #region Store
        public bool HasStorage => Storage != null;

        public IStorage Storage
        {
            get => _storage;
            // StorageSet fires only when the reference actually changes, and it carries the
            // previous storage.
            private set
            {
                var prev = _storage;
                _storage = value;
                if (prev != value)
                    StorageSet?.Invoke(this, new StorageSetEventArgs(prev));
            }
        }

        /// <summary>
        /// The order of checks matters. No storage, or a failed load, gives NotStored. An expired
        /// storage gives Expired without loading. Only a loaded state is compared by signature, as
        /// in StoredStageStatus.
        /// </summary>
        public StorageStatus StoredStatus
        {
            get
            {
                if (Storage == null)
                    return StorageStatus.NotStored;

                if (Storage.IsExpired)
                    return StorageStatus.Expired;

                if (!Storage.TryLoad(out var state))
                    return StorageStatus.NotStored;

                var data = Serializer.Write(this, state, StorableSerializerContext.StorageSignatureCheck);
                return data.Signature == state.Data.Signature ? StorageStatus.Current : StorageStatus.Expired;
            }
        }

        public void Load()
        {
            if (Storage is { } storage)
                Load(storage);
            else
                throw new StorageMissingException();
        }

        public void Load(IStorage storage) => Load(storage, Serializer);

        /// <summary>
        /// The serializer is set first, so this Read and later Store calls use the same one; null
        /// falls back to the text serializer. If storage.Load throws, Serializer has already
        /// changed but Uri and Storage have not. The storage's title is taken only when the code
        /// has none, and Storage is assigned last, so StorageSet fires after the content is in
        /// place.
        /// </summary>
        public void Load(IStorage storage, ICodeStorageSerializer serializer)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            Serializer = serializer ?? TextSerializer.Default;
            var state = storage.Load();
            Serializer.Read(this, state);
            Uri = storage.Uri;
            if (string.IsNullOrEmpty(Title))
                Title = storage.Title;
            Storage = storage;
        }

        public void Load(StorageState storageState) => Load(storageState, Serializer);

        /// <summary>
        /// Unlike Load(IStorage), this attaches no storage and takes no title; only the content and
        /// Uri change.
        /// </summary>
        public void Load(StorageState storageState, ICodeStorageSerializer serializer)
        {
            if (storageState == null)
                throw new ArgumentNullException(nameof(storageState));

            Serializer = serializer ?? TextSerializer.Default;
            Serializer.Read(this, storageState);
            Uri = storageState.Uri;
        }

        /// <summary>
        /// Needs an attached storage: the state is first restored into that storage and then read
        /// into this code with the current serializer.
        /// </summary>
        public void Restore(StorageState storageState)
        {
            if (storageState == null)
                throw new ArgumentNullException(nameof(storageState));

            if (Storage is { } storage)
            {
                storage.Restore(storageState);
                Serializer.Read(this, storageState);
            }
            else
                throw new StorageMissingException();
        }

        public void Store()
        {
            if (Storage is { } storage)
                Store(storage);
            else
                throw new StorageMissingException();
        }

        /// <summary>
        /// Read-only storage is refused before anything is written. The serializer receives the
        /// storage's last state. Afterwards Uri and Storage point at the target, so a later Store()
        /// writes to the same place.
        /// </summary>
        public void Store(IStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            if (storage.IsReadOnly)
                throw new ReadOnlyStorageException();

            storage.Store(Serializer.Write(this, storage.LastState, StorableSerializerContext.Store));
            Uri = storage.Uri;
            Storage = storage;
        }

        /// <summary>
        /// Only detaches the storage; nothing in it changes, and StorageSet fires when one was
        /// attached.
        /// </summary>
        public void Unstore() => Storage = null;

        /// <summary>
        /// With no storage attached, these return false without trying.
        /// </summary>
        public bool TryLoad() => Storage != null && TryLoad(Storage);
        public bool TryLoad(IStorage storage) => Try(() => Load(storage));
        public bool TryRestore(StorageState storageState) => Try(() => Restore(storageState));
        public bool TryStore() => Storage != null && TryStore(Storage);
        public bool TryStore(IStorage storage) => Try(() => Store(storage));
        public bool TryUnstore() => Try(Unstore);

        /// <summary>
        /// Catches every exception and reports only whether the action completed.
        /// </summary>
        static bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch { }

            return false;
        }
        #endregion

        #region Packages
        /// <summary>
        /// Package specs are read from the code's text. With none, no environ is touched. Otherwise
        /// they are restored into Environ, or into NuGetEnvirons.User.Shared when Environ is null.
        /// PackagesRestored fires in both cases, with an empty list in the first.
        /// </summary>
        public IEnumerable<IPackage> RestorePackages(IProgress<ProgressReport> progress)
        {
            var specs = new PackageSpecifierByText().Specify(this).Packages;
            var packages = specs.Count == 0
                ? Array.Empty<IPackage>()
                : specs.RestorePackages(Environ ?? NuGetEnvirons.User.Shared, progress, Uri).ToArray();
            PackagesRestored?.Invoke(this, new PackagesRestoredEventArgs(this, packages));
            return packages;
        }
        #endregion

        #region Running
        /// <summary>
        /// Run() builds its own context and passes ownContext false, so a plain run group is
        /// created without that context; Run(context) passes true.
        /// </summary>
        public void Run() => Run(new RunContext(), ownContext: false);

        public void Run(RunContext context) => Run(context ?? throw new ArgumentNullException(nameof(context)), ownContext: true);

        /// <summary>
        /// Both run on the thread pool, so the per-thread run-group checks apply to the pool thread
        /// and not to the caller.
        /// </summary>
        public Task RunAsync() => Task.Run(() => Run());

        public Task RunAsync(RunContext context) => Task.Run(() => Run(context));

        /// <summary>
        /// Steps in order: begin the group, restore packages if asked, compile when possible and
        /// not cached, ask the inspectors, begin streams, convert inputs, Execute, convert outputs,
        /// end streams, then inspect after. A false from InspectBefore returns without running and
        /// without an error.
        /// </summary>
        void Run(RunContext context, bool ownContext)
        {
            using (BeginRunGroup(context, ownContext))
            {
                // Inspection happens only on a context's first run: Inspected is set here, so
                // running the same context again skips the inspectors.
                var inspect = !context.Inspected && Inspector.Inspectors is not null;
                context.Inspected = true;
                try
                {
                    if (context.RestorePackages)
                        RestorePackages(context.ProgressReporter);

                    if (CanCompile && !IsCached(context))
                    {
                        context.Profiler?.BeginStep(BuildContext.BUILD_STEP);
                        Compile(context);
                        context.Profiler?.EndStep(BuildContext.BUILD_STEP);
                    }

                    if (inspect && !Inspector.Inspectors.InspectBefore(this, context))
                        return;

                    context.Profiler?.BeginStep(RunContext.RUN_STEP);
                    BeginStreams(context);
                    try
                    {
                        context.Inputs.ConvertAndMarsh(Language);

                        context.Profiler?.BeginStep(RunContext.EXEC_STEP);
                        Execute(context);
                        context.Profiler?.EndStep(RunContext.EXEC_STEP);

                        context.Outputs.ConvertAndMarsh(Language);
                    }
                    finally
                    {
                        EndStreams(context.ResetStreamsPolicy);
                        context.Profiler?.EndStep(RunContext.RUN_STEP);
                    }

                    if (inspect)
                        Inspector.Inspectors.InspectAfter(this, context);
                }
                catch (Exception ex)
                {
                    if (inspect)
                        Inspector.Inspectors.InspectException(this, context, ex);
                    context.TryWriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks run before registration: the code must be able to run, and the context id must be
        /// non-null and not Guid.Empty. Under the lock, the id must not be running already and this
        /// thread must not be running this code. If choosing the group kind fails afterwards, the
        /// entry is removed again, so a refused debug or profile run leaves nothing behind.
        /// </summary>
        RunGroup BeginRunGroup(RunContext context, bool ownContext)
        {
            if (!CanRun)
                throw new ExecuteException($"{this} can not run");

            if (context.Id is null || context.Id.Id == Guid.Empty)
                throw new BadRunGroupNameException();

            lock (_runGroups)
            {
                if (_runGroups.ContainsKey(context.Id))
                    throw new RunGroupExistsException(context.BuildKind, context.Id);

                // a run of this code may not start another run of it on the same thread
                if (_runGroups.ContainsValue(Environment.CurrentManagedThreadId))
                    throw new ExclusiveContextException(context.Id);

                _runGroups.Add(context.Id, Environment.CurrentManagedThreadId);
            }

            try
            {
                // DebugContext and ProfileContext are matched before the default case. Each needs
                // CanDebug or CanProfile and an attached DebugControls or Profiler, and the tracer
                // is started before the group is returned.
                switch (context)
                {
                    case DebugContext debug:
                        if (!CanDebug)
                            throw new InvalidBuildKindException(BuildKind.Run, BuildKind.Debug);
                        BeginTracer(DebugControls ?? throw new NoDebugControlsException(), context);
                        return new DebugGroup(this, debug);

                    case ProfileContext profile:
                        if (!CanProfile)
                            throw new InvalidBuildKindException(BuildKind.Run, BuildKind.Profile);
                        BeginTracer(Profiler ?? throw new NoProfilerException(), context);
                        return new ProfileGroup(this, profile);

                    default:
                        // A context that Run() created itself is not handed to the group.
                        return ownContext ? new RunGroup(this, context) : new RunGroup(this);
                }
            }
            catch
            {
                lock (_runGroups)
                    _runGroups.Remove(context.Id);
                throw;
            }
        }

        /// <summary>
        /// Attaches by this code's Id, opens the context group and the context for the run's id,
        /// then lets the language begin tracing.
        /// </summary>
        void BeginTracer(IExecTracer tracer, RunContext context)
        {
            tracer.Attach(Id);
            tracer.BeginContextGroup(context.Id);
            tracer.BeginContext(context.Id);
            BeginTrace(tracer);
        }

        /// <summary>
        /// Runs the steps of BeginTracer in reverse. With a null context, only the language trace
        /// is ended and the tracer detached.
        /// </summary>
        void EndTracer(IExecTracer tracer, RunContext context)
        {
            EndTrace();
            if (context is not null)
                tracer.EndContext(context.Id);
            tracer.Detach();
        }

        // a plain run begins no tracer, so there is nothing to end
        public void EndRun(RunContext context) { }
        public void EndRun() { }

        public void EndDebug(DebugContext context) => EndTracer(DebugControls, context);

        public void EndDebug() => EndTracer(DebugControls, null);

        public void EndProfile(ProfileContext context) => EndTracer(Profiler, context);

        public void EndProfile() => EndTracer(Profiler, null);

        /// <summary>
        /// Looks up the entry registered by the calling thread, so a group has to end on the thread
        /// that began it. If there is no entry, or the group has a context whose id differs,
        /// PrivateContextException is thrown and nothing is removed.
        /// </summary>
        public void EndRunGroup(RunGroup group)
        {
            lock (_runGroups)
            {
                var id = _runGroups.FirstOrDefault(g => g.Value == Environment.CurrentManagedThreadId).Key;
                if (id is null || (group.HasContext && id != group.Context.Id))
                    throw new PrivateContextException(group.Context?.Id ?? ContextIdentity.Unknown);

                _runGroups.Remove(id);
            }
        }
        #endregion

        #region Execution
        /// <summary>
        /// Called around input conversion, Execute and output conversion on every run; EndStreams
        /// runs even after a failure.
        /// </summary>
        protected abstract void BeginStreams(RunContext context);
        protected abstract void EndStreams(ResetStreamPolicy resetPolicy);

        /// <summary>
        /// Called from BeginTracer after attaching, and from EndTracer before the context ends and
        /// the tracer detaches.
        /// </summary>
        protected abstract void BeginTrace(IExecTracer tracer);
        protected abstract void EndTrace();
        #endregion

        #region Compilation
        public abstract bool CanCompile { get; }
        /// <summary>
        /// Run calls this only when CanCompile is true and IsCached(context) is false, passing its
        /// RunContext as the BuildContext.
        /// </summary>
        protected abstract void Compile(BuildContext context);

        public abstract bool IsCached();
        public abstract bool IsCached(BuildContext context);
        public abstract void ExpireCache();
        #endregion

        #region Interpretation
        public abstract bool CanRun { get; }
        public abstract bool CanDebug { get; }
        public abstract bool CanProfile { get; }
        /// <summary>
        /// Called once per run, after inputs are converted and before outputs are.
        /// </summary>
        protected abstract void Execute(RunContext context);
        #endregion
    }
}
