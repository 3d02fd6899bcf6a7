/*
 * Filters a dictionary of languages keyed by identity and detects which language a piece of code
 * belongs to. Each filter copies the matching languages into a new dictionary and wraps it, with a
 * copy of the specifiers, in a new query object, so results are snapshots. Detection asks every
 * registered language and then every specifier for a spec, collects the distinct answers, and
 * takes the greatest one. The detected spec then drives WhereLoads and QueryLatest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Registry;

namespace Rhino.Runtime.Code.Languages
{
    public class LanguageRegistryQuery : DictionaryRegistryVersionedQuery<ILanguage, LanguageIdentity, LanguageSpec, LanguageRegistryQuery>
    { 
        #region Members
        
        /// <summary>
        /// The specifiers used during detection alongside the languages' own TryGetSpec.
        /// </summary>
        protected LanguageSpecifierRegistry m_specifiers;

        #endregion
        
        #region Constructors

        public LanguageRegistryQuery()
        {
            m_specifiers = new LanguageSpecifierRegistry();
        }

        /// <summary>
        /// The specifiers are copied into a new registry, which also adds HashBang, so a query
        /// built this way does not see later registrations on its source.
        /// </summary>
        public LanguageRegistryQuery(IDictionary<LanguageIdentity, ILanguage> registry, IEnumerable<ILanguageSpecifier> specifiers) : base(registry)
        {
            m_specifiers = new LanguageSpecifierRegistry(specifiers);
        }

        /// <summary>
        /// Keeps the given instance rather than copying it; LanguageRegistry relies on this to
        /// share its specifier registry with the base class.
        /// </summary>
        public LanguageRegistryQuery(LanguageSpecifierRegistry specifiers)
        {
            m_specifiers = specifiers;
        }

        #endregion
        
        #region Where Passes
        
        /// <summary>
        /// Keeps the languages whose Id the query spec matches; for example, a Python3 query keeps
        /// Python ids with a 3.x version.
        /// </summary>
        public override LanguageRegistryQuery WherePasses(LanguageSpec query)
        {
            if (query is null) { throw new ArgumentNullException(nameof(query)); }

            var newRegistry = m_registry.Values
                .Where(l => query.Matches(l.Id))
                .ToDictionary(l => l.Id, l => l);

            return new LanguageRegistryQuery(newRegistry, m_specifiers);
        }

        public override LanguageRegistryQuery OfType<T>()
        {
            var newRegistry = m_registry.Values
                .Where(l => l is T)
                .ToDictionary(l => l.Id, l => l);

            return new LanguageRegistryQuery(newRegistry, m_specifiers);
        }

        public override LanguageRegistryQuery Where(Func<ILanguage, bool> filter)
        {
            if (filter == null) { throw new ArgumentNullException(nameof(filter)); }

            var newRegistry = m_registry.Values
                .Where(l => filter(l))
                .ToDictionary(l => l.Id, l => l);

            return new LanguageRegistryQuery(newRegistry, m_specifiers);
        }

        /// <summary>
        /// Filters on each language's progress state at the moment of the call; later status
        /// changes do not update the result.
        /// </summary>
        public virtual LanguageRegistryQuery WhereHasState<TState>() where TState : IProgressState
        {
            var newRegistry = m_registry.Values
                .Where(l => { var c = l.Status.Progress; return c is TState t; })
                .ToDictionary(l => l.Id, l => l);

            return new LanguageRegistryQuery(newRegistry, m_specifiers);
        }

        #endregion
        
        #region Where Loads

        /// <summary>
        /// Detection wins over the spec declared on the code. The declared spec is used only when
        /// detection finds nothing and the declared spec is not Any. Otherwise the result is a new
        /// parameterless query, not built from this one's languages.
        /// </summary>
        public LanguageRegistryQuery WhereLoads(ICode code, bool readText = false)
        {
            if (code == null) { throw new ArgumentNullException(nameof(code)); }

            if (TryQuerySpec(code, out LanguageSpec spec, readText))
            {
                return WherePasses(spec);
            }

            if (LanguageSpec.Any != code.LanguageSpec)
            {
                return WherePasses(code.LanguageSpec);
            }

            return new LanguageRegistryQuery();
        }

        #endregion
        
        #region Query Spec
        
        public LanguageSpec QuerySpec(ICode code, bool readText = false)
        {
            var specs = QuerySpecs(code, readText);

            // When several specs are detected, the greatest by LanguageSpec's ordering is chosen;
            // with none, Any is returned.
            return specs.Any() ? specs.Max() : LanguageSpec.Any;
        }
        
        #endregion

        #region Query
        
        public ILanguage QueryLatest(ICode code, bool readText = false)
        {
            return WhereLoads(code, readText).QueryLatest();
        }

        public bool TryQuerySpec(ICode code, out LanguageSpec spec, bool readText = false)
        {
            spec = null;

            var specs = QuerySpecs(code, readText);

            // Uses the same maximum rule as QuerySpec, but reports absence as false with a null
            // spec instead of returning Any.
            if (specs.Any()) { spec = specs.Max(); return true; }

            return false;
        }

        private IEnumerable<LanguageSpec> QuerySpecs(ICode code, bool readText)
        { 
            // The set collapses equal specs reported by more than one language or specifier.
            var specs = new HashSet<LanguageSpec>();

            // With readText the code is wrapped in a LanguageSpecQuery before being passed to
            // languages and specifiers; otherwise the code object is passed directly.
            var reader = readText ? new LanguageSpecQuery(code) : code;

            //Find any registered language that recognizes the code
            foreach (var language in m_registry.Values)
            {
                if (language.TryGetSpec(reader, out LanguageSpec spec))
                {
                    specs.Add(spec);
                }
            }

            //Find any custom language specifiers
            foreach (var specifier in m_specifiers)
            {
                if (specifier.Specify(reader, out LanguageSpec spec))
                {
                    specs.Add(spec);
                }
            }

            return specs;
        }
        
        #endregion

        #region Culture
        
        /// <summary>
        /// An exception from one language stops the loop, so the languages before it keep the new
        /// culture and those after it do not.
        /// </summary>
        public void SetCulture(CultureInfo culture)
        {
            foreach (var language in m_registry.Values)
            {
                language.Runtime.CurrentCulture = culture;
            }
        }

        public bool TrySetCulture(CultureInfo culture)
        {
            try { SetCulture(culture); return true; }
            catch (Exception e)
            {
                RhinoCode.Logger.Error($"Error setting language culture to {culture} | {e}");

                return false;
            }
        }
        
        #endregion
        
        #region References

        /// <summary>
        /// Yields nothing when no language matches the spec or the latest match has no references.
        /// </summary>
        public IEnumerable<CompileReference> GetRuntimeReferences(LanguageSpec languageSpec)
        {
            var latestLanguage = QueryLatest(languageSpec);

            if (latestLanguage != null && latestLanguage.Runtime.References.Any())
            {
                foreach (var reference in latestLanguage.Runtime.References)
                {
                    yield return reference;
                }
            }
        }

        #endregion

    }
}
