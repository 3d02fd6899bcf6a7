/*
 * Keeps script languages either as registered instances or as deferred loaders keyed by
 * LanguageSpec, and moves a loader's result into the inherited registry once it is invoked. A
 * loader runs only when a wait or load call names a spec that matches it. Each wait method runs
 * the matching loaders first, then filters RhinoCode.Languages. For each language whose status is
 * not complete, it subscribes a forwarding handler, answers a pending yes/no or choice question
 * through the responder, blocks until the language is ready, and then unsubscribes. Specifiers
 * from every registration go into m_specifiers, which the base class uses to detect a language
 * from code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages
{
    public sealed class LanguageRegistry : LanguageRegistryQuery
    {
        /// <summary>
        /// Pending loaders keyed by their spec. An entry is removed only when its loader returns a
        /// non-null language, so a loader that throws or returns null stays here and is tried again
        /// on the next matching load or wait.
        /// </summary>
        private readonly IDictionary<LanguageSpec, AwaitingLanguage> _awaitings = new Dictionary<LanguageSpec, AwaitingLanguage>();

        #region Constructors
        
        /// <summary>
        /// Hands the base class a new specifier registry, which starts out holding only
        /// TextLanguageSpecifier.HashBang.
        /// </summary>
        public LanguageRegistry() : base(new LanguageSpecifierRegistry())
        { }

        #endregion
        
        #region Wait Status Complete
        
        public void WaitStatusComplete()
        {
            WaitStatusComplete(LanguageSpec.Any);
        }

        /// <summary>
        /// Uses LanguageSpec.Any, so every pending loader runs before the wait. The responder is
        /// also passed to InvokeLoaders as the load progress reporter.
        /// </summary>
        public void WaitStatusComplete(IProgressWaitStateResponder responder)
        {
            WaitStatusComplete(LanguageSpec.Any, responder);
        }

        public void WaitStatusComplete(ILanguage language)
        {
            // Waiting on a single language skips loader invocation entirely, so only the language
            // given is waited on.
            WaitStatusComplete(new[] { language }, new ProgressStatusResponder());
        }

        public void WaitStatusComplete(ILanguage language, IProgressWaitStateResponder responder)
        {
            WaitStatusComplete(new[] { language }, responder);
        }

        public void WaitStatusComplete(LanguageSpec languageSpec)
        {
            WaitStatusComplete(languageSpec, new ProgressStatusResponder());
        }

        public void WaitStatusComplete(LanguageSpec languageSpec, IProgressWaitStateResponder responder)
        {
            // Loaders must run before the filter below, otherwise a language produced by a loader
            // in this call would not yet be in the set being waited on.
            InvokeLoaders(languageSpec, responder);

            WaitStatusComplete(RhinoCode.Languages.WherePasses(languageSpec), responder);
        }

        /// <summary>
        /// Handles each incomplete language strictly in turn: an unanswered question or a slow
        /// language delays every language after it.
        /// </summary>
        public void WaitStatusComplete(IEnumerable<ILanguage> languages, IProgressWaitStateResponder responder)
        {
            if (responder == null) { throw new ArgumentNullException(nameof(responder)); }

            // The query is lazy and is enumerated twice, so IsComplete is checked again during the
            // loop, and a language that finishes in between is skipped.
            var waiting = languages.Where(l => !l.Status.IsComplete);

            if (waiting.Any())
            {
                foreach (var language in waiting)
                {
                    // Subscribes before answering the question so that status changes raised by
                    // Continue reach the responder.
                    language.Status.StatusChanged += StatusChanged;

                    // Only WaitYesNo and WaitChoice states are answered; any other wait state goes
                    // straight to WaitReady with no response given.
                    if (language.Status.Progress is IProgressWaitState waitState)
                    {
                        if (waitState is WaitYesNo askYesNo)
                        {
                            var yesno = responder.AskYesNoQuestion(askYesNo);

                            askYesNo.Continue(yesno);
                        }
                        else if (waitState is WaitChoice askChoice)
                        {
                            var choice = responder.AskChoiceQuestion(askChoice);

                            askChoice.Continue(choice);
                        }
                    }

                    // Blocks the calling thread until this language reports ready.
                    language.Status.WaitReady();

                    language.Status.StatusChanged -= StatusChanged;
                }
            }

            // Catches and logs responder exceptions so that a failing handler cannot break the
            // language's status notification or stop the wait loop.
            void StatusChanged(ILanguage language, ProgressChangedEventArgs args)
            {
                try { responder.StatusChanged(language, args); } catch (Exception e)
                {
                    RhinoCode.Logger.Error($"Error calling language status handler | {e}");
                }
            }
        }
        
        #endregion
        
        #region Wait Status Complete Async

        public Task WaitStatusCompleteAsync()
        {
            return WaitStatusCompleteAsync(LanguageSpec.Any);
        }

        public Task WaitStatusCompleteAsync(IProgressWaitStateResponderAsync responder)
        {
            return WaitStatusCompleteAsync(LanguageSpec.Any, responder);
        }

        public Task WaitStatusCompleteAsync(ILanguage language)
        {
            return WaitStatusCompleteAsync(new[] { language }, new ProgressStatusResponder());
        }

        public Task WaitStatusCompleteAsync(ILanguage language, IProgressWaitStateResponderAsync responder)
        {
            return WaitStatusCompleteAsync(new[] { language }, responder);
        }

        public Task WaitStatusCompleteAsync(LanguageSpec languageSpec)
        {
            return WaitStatusCompleteAsync(languageSpec, new ProgressStatusResponder());
        }

        /// <summary>
        /// Loaders still run synchronously on the caller's thread here; only the status waiting
        /// that follows is asynchronous.
        /// </summary>
        public Task WaitStatusCompleteAsync(LanguageSpec languageSpec, IProgressWaitStateResponderAsync responder)
        {
            InvokeLoaders(languageSpec, responder);

            return WaitStatusCompleteAsync(RhinoCode.Languages.WherePasses(languageSpec), responder);
        }

        /// <summary>
        /// Follows the same per-language order as the synchronous version. The questions are
        /// awaited through the async responder, and Continue runs on the thread pool so the
        /// caller's context is not blocked by the language's work.
        /// </summary>
        public async Task WaitStatusCompleteAsync(IEnumerable<ILanguage> languages, IProgressWaitStateResponderAsync responder)
        {
            if (responder == null) { throw new ArgumentNullException(nameof(responder)); }

            var waiting = languages.Where(l => !l.Status.IsComplete);

            if (waiting.Any())
            {
                foreach (var language in waiting)
                {
                    language.Status.StatusChanged += StatusChanged;

                    if (language.Status.Progress is IProgressWaitState waitState)
                    {
                        if (waitState is WaitYesNo askYesNo)
                        {
                            var yesno = await responder.AskYesNoQuestionAsync(askYesNo);

                            await Task.Run(() => askYesNo.Continue(yesno));
                        }
                        else if (waitState is WaitChoice askChoice)
                        {
                            var choice = await responder.AskChoiceQuestionAsync(askChoice);

                            await Task.Run(() => askChoice.Continue(choice));
                        }
                    }

                    await language.Status.WaitReadyAsync();

                    language.Status.StatusChanged -= StatusChanged;
                }
            }

            void StatusChanged(ILanguage language, ProgressChangedEventArgs args)
            {
                try { responder.StatusChanged(language, args); }
                catch (Exception e)
                {
                    RhinoCode.Logger.Error($"Error calling language status handler | {e}");
                }
            }
        }

        #endregion

        #region Try Register
        
        public void Register(ILanguage lang, IEnumerable<ILanguageSpecifier> specifiers)
        {
            // The language is registered first, so if its id is already taken by a different type
            // the exception leaves the specifiers unregistered.
            Register(lang);
            m_specifiers.RegisterMany(specifiers);
        }

        public void Register(LanguageSpec languageSpec, IEnumerable<ILanguageSpecifier> specifiers, Func<ILanguage> loader)
        {
            // Only one loader is allowed per spec, with equality decided by LanguageSpec as a
            // dictionary key. A duplicate throws, which the TryRegister overloads turn into false.
            if (_awaitings.ContainsKey(languageSpec))
            {
                throw new AlreadyRegisteredException($"Language Loader matching spec {languageSpec} is already registered");
            }

            // The loader is stored, not called; it runs on the first WaitStatusComplete,
            // WaitStatusCompleteAsync or WaitLoadComplete whose spec matches.
            _awaitings[languageSpec] = new AwaitingLanguage(languageSpec, specifiers, loader);

            // The specifiers become active right away, so code can be detected for a language
            // whose loader has not run yet.
            m_specifiers.RegisterMany(specifiers);

            RhinoCode.Logger.Info($"Language Loader Registered: {languageSpec}");
        }

        public void Register(LanguageSpec languageSpec, IEnumerable<ILanguageSpecifier> specifiers, LanguageCapabilities capabilities, Func<ILanguage> loader)
        {
            if (_awaitings.ContainsKey(languageSpec))
            {
                throw new AlreadyRegisteredException($"Language Loader matching spec {languageSpec} is already registered");
            }

            _awaitings[languageSpec] = new AwaitingLanguage(languageSpec, specifiers, capabilities, loader);

            m_specifiers.RegisterMany(specifiers);

            RhinoCode.Logger.Info($"Language Loader Registered: {languageSpec}");
        }

        /// <summary>
        /// Swallows any exception without logging, unlike the private TryRegister further down.
        /// </summary>
        public bool TryRegister(ILanguage lang, IEnumerable<ILanguageSpecifier> specifiers)
        {
            try { Register(lang, specifiers); return true; }
            catch { return false; }
        }

        public bool TryRegister(LanguageSpec languageSpec, IEnumerable<ILanguageSpecifier> specifiers, Func<ILanguage> loader)
        {
            try
            {
                Register(languageSpec, specifiers, loader);
                return true;
            }
            catch { return false; }
        }

        public bool TryRegister(LanguageSpec languageSpec, IEnumerable<ILanguageSpecifier> specifiers, LanguageCapabilities capabilities, Func<ILanguage> loader)
        {
            try
            {
                Register(languageSpec, specifiers, capabilities, loader);
                return true;
            }
            catch { return false; }
        }
        
        #endregion

        #region Core Languages

        /// <summary>
        /// The core languages are registered as ready instances with fixed extension specifier
        /// sets, not as deferred loaders.
        /// </summary>
        public void RegisterPlainText()
        { 
            Register(new PlainTextLanguage(), StorageExtensionLanguageSpecifier.PlainTextSpecifiers);
        }

        public void RegisterJson()
        {
            Register(new JsonLanguage(), StorageExtensionLanguageSpecifier.JSONSpecifiers);
        }

        public void RegisterYaml()
        {
            Register(new YamlLanguage(), StorageExtensionLanguageSpecifier.YamlSpecifiers);
        }

        public void RegisterGitDotFile()
        {
            Register(new GitDotFileLanguage(), StorageExtensionLanguageSpecifier.GitDotFileSpecifiers);
        }

        #endregion
        
        #region Query

        /// <summary>
        /// An id that is already present with the same runtime type is ignored. The existing
        /// instance is kept, and nothing is logged or raised. The same id with a different type
        /// throws. Only a new id is stored and triggers OnRegistered.
        /// </summary>
        private void Register(ILanguage lang)
        {
            if (m_registry.TryGetValue(lang.Id, out ILanguage existing))
            {
                if (lang.GetType() != existing.GetType())
                {
                    throw new AlreadyRegisteredException($"Language with id {lang.Id} is already registered");
                }
            }
            else
            {
                m_registry[lang.Id] = lang;

                RhinoCode.Logger.Info($"Language Registered: {lang.Id}");

                OnRegistered(lang);
            }
        }

        /// <summary>
        /// Logs and returns false rather than throwing, so one bad language produced by a loader
        /// does not stop the remaining loaders in InvokeLoaders.
        /// </summary>
        private bool TryRegister(ILanguage lang)
        {
            try { Register(lang); return true; }
            catch (Exception e)
            {
                RhinoCode.Logger.Error($"Error registering language {lang.Id} | {e}");
                return false;
            }
        }

        /// <summary>
        /// Only lists loaders that have not yet produced a language.
        /// </summary>
        public IEnumerable<IAwaitingLanguage> QueryAwaiting()
        {
            return _awaitings.Values.AsEnumerable();
        }

        /// <summary>
        /// Lazy iterator. The query spec is matched against each stored spec, in that direction,
        /// and only when the result is enumerated.
        /// </summary>
        public IEnumerable<IAwaitingLanguage> QueryAwaiting(LanguageSpec spec)
        {
            foreach(var kvp in _awaitings)
            {
                var other = kvp.Key;

                if (spec.Matches(other))
                {
                    yield return kvp.Value;
                }
            }
        }

        #endregion

        #region Awaiting

        /// <summary>
        /// A pending loader with its metadata. Equality and hashing use only the Loader delegate,
        /// never the spec or specifiers.
        /// </summary>
        private sealed class AwaitingLanguage : IAwaitingLanguage, IEquatable<AwaitingLanguage>
        {
            public LanguageSpec LanguageSpec { get; }
            
            public ILanguageSpecifier[] Specifiers { get; }
            
            public LanguageCapabilities Capabilities { get; }
            
            public Func<ILanguage> Loader { get; }

            /// <summary>
            /// Loaders registered without explicit capabilities default to ExecutableTracableText.
            /// </summary>
            public AwaitingLanguage(LanguageSpec languageSpec, IEnumerable<ILanguageSpecifier> specifiers, Func<ILanguage> loader) : this (languageSpec, specifiers, LanguageCapabilities.ExecutableTracableText, loader)
            { }

            public AwaitingLanguage(LanguageSpec languageSpec, IEnumerable<ILanguageSpecifier> specifiers, LanguageCapabilities capabilities, Func<ILanguage> loader)
            {
                LanguageSpec = languageSpec;

                // Copies the specifiers into an array, so later changes to the caller's collection
                // do not affect this entry.
                Specifiers = specifiers.ToArray();

                Capabilities = capabilities;

                Loader = loader;
            }

            public bool Equals(AwaitingLanguage other)
            {
                if (other == null) { return false; }

                return Loader.Equals(other.Loader);
            }

            public override int GetHashCode()
            {
                return Loader.GetHashCode();
            }
        }

        /// <summary>
        /// The public view of a pending loader: spec, specifiers and capabilities, without the
        /// Loader itself, so callers can inspect pending languages but cannot invoke them.
        /// </summary>
        public interface IAwaitingLanguage
        {
            LanguageSpec LanguageSpec { get; }

            ILanguageSpecifier[] Specifiers { get; }

            LanguageCapabilities Capabilities { get; }
        }

        #endregion
        
        #region Wait Load Complete
        
        /// <summary>
        /// Runs every pending loader and reports progress, without waiting on any language status.
        /// </summary>
        public void WaitLoadComplete(ILanguageLoadReporter reporter)
        {
            InvokeLoaders(reporter);
        }

        public void WaitLoadComplete(LanguageSpec languageSpec, ILanguageLoadReporter reporter)
        {
            InvokeLoaders(languageSpec, reporter);
        }

        /// <summary>
        /// Runs the pending loaders whose spec the given spec matches. It reports progress before
        /// each one, then sends a completion report for the requested spec.
        /// </summary>
        private void InvokeLoaders(LanguageSpec spec, ILanguageLoadReporter reporter)
        {
            // A snapshot array is required because the loop removes entries from _awaitings, and
            // enumerating its Keys while removing would throw.
            var specs = _awaitings.Keys.Where(s => spec.Matches(s)).ToArray();

            int load = 1;

            foreach (var languageSpec in specs)
            {
                // The denominator is one more than the count, so loader progress never reaches 1.
                // For example, with 3 loaders the reports are 1/4, 2/4 and 3/4, and the complete
                // report follows the loop.
                float percent = (float)load / (float)(specs.Length + 1);

                reporter.LoadProgressChanged(new LanguageLoadProgressReport(languageSpec, percent, $"Loading \"{languageSpec}\""));

                // A failed loader keeps its entry, so it is retried on a later call.
                if (TryInvokeLoader(languageSpec, _awaitings[languageSpec], out ILanguage language))
                {
                    _awaitings.Remove(languageSpec);

                    // The entry has already been removed, so a language that fails registration
                    // here is only logged and its loader is not run again.
                    TryRegister(language);
                }

                load++;
            }

            reporter.LoadProgressChanged(LanguageLoadProgressReport.GetComplete(spec));
        }

        private void InvokeLoaders(ILanguageLoadReporter reporter)
        {
            // Same flow as the overload above but over every pending loader, ending with a
            // completion report for LanguageSpec.Any.
            var specs = _awaitings.Keys.ToArray();

            int load = 1;

            foreach (var languageSpec in specs)
            {
                float percent = (float)load / (float)(specs.Length + 1);

                reporter.LoadProgressChanged(new LanguageLoadProgressReport(languageSpec, percent, $"Loading \"{languageSpec}\""));

                if (TryInvokeLoader(languageSpec, _awaitings[languageSpec], out ILanguage language))
                {
                    _awaitings.Remove(languageSpec);

                    TryRegister(language);
                }

                load++;
            }

            reporter.LoadProgressChanged(LanguageLoadProgressReport.GetComplete(LanguageSpec.Any));
        }

        /// <summary>
        /// Returns true only when the loader returned a non-null language. An
        /// AlreadyRegisteredException is logged by its message alone; any other exception is logged
        /// with the spec and full detail.
        /// </summary>
        private bool TryInvokeLoader(LanguageSpec spec, AwaitingLanguage awaiting, out ILanguage language)
        {
            language = null;

            try
            {
                language = awaiting.Loader.Invoke();

                return language != null;
            }
            catch(AlreadyRegisteredException e)
            {
                RhinoCode.Logger.Error(e.Message);

                return false;
            }
            catch (Exception e)
            {
                RhinoCode.Logger.Error($"Error invoking loader {spec} | {e}");

                return false;
            }
        }

        /// <summary>
        /// Receives one report before each loader runs and a final completion report.
        /// </summary>
        public interface ILanguageLoadReporter
        {
            void LoadProgressChanged(LanguageLoadProgressReport report);
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// The same specifier registry instance the base class uses for detection, so registrations
        /// made through it affect QuerySpec and WhereLoads on this registry.
        /// </summary>
        public LanguageSpecifierRegistry Specifiers => m_specifiers;
        
        #endregion
    }
}
