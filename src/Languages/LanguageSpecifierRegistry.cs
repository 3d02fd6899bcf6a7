/*
 * Holds the set of specifiers that each inspect code and may name a LanguageSpec. GetSpecs asks
 * every specifier, collects the distinct specs, and TryGetSpec or GetSpec return the greatest.
 * Duplicate specifiers are collapsed by the HashSet.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
    public sealed class LanguageSpecifierRegistry : IEnumerable<ILanguageSpecifier>
    {
        private readonly HashSet<ILanguageSpecifier> _specifiers;

        public LanguageSpecifierRegistry()
        {
            // HashBang is seeded by both constructors.
            _specifiers = new HashSet<ILanguageSpecifier>() { TextLanguageSpecifier.HashBang };
        }

        public LanguageSpecifierRegistry(IEnumerable<ILanguageSpecifier> specifiers)
        {
            // HashBang is added after copying the given specifiers, and the set ignores it if
            // already present.
            _specifiers = new HashSet<ILanguageSpecifier>(specifiers) { TextLanguageSpecifier.HashBang };
        }

        public void Register(ILanguageSpecifier specifier)
        {
            _specifiers.Add(specifier);
        }

        public void RegisterMany(IEnumerable<ILanguageSpecifier> specifiers)
        {
            foreach (var specifier in specifiers)
            {
                _specifiers.Add(specifier);
            }
        }

        public void Reset()
        {
            // Clears HashBang as well, leaving the registry empty until something is registered
            // again.
            _specifiers.Clear();
        }

        public bool TryGetSpec(ICode code, out LanguageSpec spec)
        {
            spec = null;

            var specs = GetSpecs(code);

            // The greatest spec wins when specifiers disagree; with none found, spec stays null
            // and the result is false.
            if (specs.Any()) { spec = specs.Max(); return true; }

            return false;
        }

        public LanguageSpec GetSpec(ICode code)
        {
            var specs = GetSpecs(code);

            return specs.Any() ? specs.Max() : LanguageSpec.Any;
        }

        private IEnumerable<LanguageSpec> GetSpecs(ICode code)
        {
            var specs = new HashSet<LanguageSpec>();

            foreach (var specifier in _specifiers)
            {
                if (specifier.Specify(code, out LanguageSpec spec))
                {
                    specs.Add(spec);
                }
            }

            return specs;
        }

        #region Enumerable

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IEnumerator<ILanguageSpecifier> GetEnumerator() => _specifiers.GetEnumerator();

        #endregion
    }
}
