/*
 * Names a language by a taxonomy plus a version, with wildcard parts such as "*.*.python" and
 * "3.*.*", and derives broader specs from a given one. The static properties are the shared specs
 * for the built-in languages, and Any is the spec that matches everything.
 */
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using System;

namespace Rhino.Runtime.Code.Languages
{
    public class LanguageSpec : RegistryVersionedSpec
    {
        /// <summary>
        /// Hides the base TryParse so callers get a LanguageSpec back; on failure the out value is
        /// null.
        /// </summary>
        public new static bool TryParse(string spec, out LanguageSpec languageSpec)
        {
            languageSpec = null;

            if (TryParse(spec, out SpecTaxonomy taxonomy, out SpecVersion version))
            {
                languageSpec = new LanguageSpec(taxonomy, version);

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Keeps the full taxonomy but builds the version from the major number alone, dropping the
        /// minor and patch parts.
        /// </summary>
        public LanguageSpec LanguageSnaphotSpec => new LanguageSpec(Taxon, new SpecVersion(Version.Major));

        /// <summary>
        /// Widens the taxonomy to its family while keeping the major version.
        /// </summary>
        public LanguageSpec LanguageFamilyMajorSpec => new LanguageSpec(Taxon.OfFamily, new SpecVersion(Version.Major));

        /// <summary>
        /// The family with any version, the broadest spec derived here.
        /// </summary>
        public LanguageSpec LanguageFamilySpec => new LanguageSpec(Taxon.OfFamily, SpecVersion.Any);

        #region Constructors
        
        /// <summary>
        /// Parameterless constructor marked for the serializer; Any is also built through it.
        /// </summary>
        [DataConstructor]
        protected LanguageSpec() { }
        
        public LanguageSpec(SpecTaxonomy taxonomy, SpecVersion version) : base(taxonomy, version) { }

        public LanguageSpec(SpecTaxonomy taxonomy, Version version) : base(taxonomy, version) { }

        public LanguageSpec(SpecTaxonomy taxonomy, string version) : base(taxonomy, (SpecVersion)version) { }
        
        public LanguageSpec(string taxonomy) : this((SpecTaxonomy)taxonomy, SpecVersion.Any) { }
        
        public LanguageSpec(string taxonomy, SpecVersion version) : this((SpecTaxonomy)taxonomy, version) { } 

        public LanguageSpec(string taxonomy, Version version) : base(taxonomy, version) { }
        
        public LanguageSpec(string taxonomy, string version) : this((SpecTaxonomy)taxonomy, version) { }

        public LanguageSpec(LanguageSpec languageSpec) : base (languageSpec.Taxon, languageSpec.Version) { }

        #endregion

        #region Core Language Specs

        /// <summary>
        /// Built without taxonomy or version arguments; it is the default that WhereLoads and
        /// QuerySpec fall back on.
        /// </summary>
        public static LanguageSpec Any { get; } = new LanguageSpec();

        //Python
        public static LanguageSpec Python { get; } = new LanguageSpec("*.*.python");
        public static LanguageSpec IronPython { get; } = new LanguageSpec("*.ironpython.python");
        /// <summary>
        /// The version string narrows only the major part; the minor and patch parts stay
        /// wildcards.
        /// </summary>
        public static LanguageSpec Python2 { get; } = new LanguageSpec("*.*.python", "2.*.*");
        public static LanguageSpec IronPython2 { get; } = new LanguageSpec("*.ironpython.python", "2.*.*");
        public static LanguageSpec Python3 { get; } = new LanguageSpec("*.*.python", "3.*.*");

        //Visual
        public static LanguageSpec CSharp { get; } = new LanguageSpec("*.*.csharp");
        public static LanguageSpec CSharp9 { get; } = new LanguageSpec("*.*.csharp", "9.*.*");
        public static LanguageSpec VisualBasic { get; } = new LanguageSpec("*.*.visualbasic");
        public static LanguageSpec VisualBasic16 { get; } = new LanguageSpec("*.*.visualbasic", "16.*.*");

        //Markdown
        public static LanguageSpec Markdown { get; } = new LanguageSpec("*.*.markdown");

        //Text
        public static LanguageSpec PlainText { get; } = new LanguageSpec("*.*.text");
        public static LanguageSpec JSON { get; } = new LanguageSpec("*.*.json");
        public static LanguageSpec Yaml { get; } = new LanguageSpec("*.*.yaml");
        /// <summary>
        /// The taxonomy keeps the mixed-case segment as written.
        /// </summary>
        public static LanguageSpec GitDotFile { get; } = new LanguageSpec("*.*.gitDotFile");

        #endregion
    }
}
