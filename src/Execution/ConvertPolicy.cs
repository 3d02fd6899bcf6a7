/*
 * Enums for build kinds, cache policies, conversion direction and conversion policy.
 */
using System;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Execution
{
    public enum BuildKind
    {
        [EnumValueName("run")]
        Run = 0,
        [EnumValueName("debug")]
        Debug = 1,
        [EnumValueName("profile")]
        Profile = 2,
        // Build is a plain run; the kinds above it, Trace and Script, trace their runs
        [EnumValueName("run")]
        Build = Run,
        /// <summary>
        /// Release and All take negative values outside the three run kinds. Build, Trace and
        /// Script equal Run, Debug and Profile, so they compare equal to them and carry the same
        /// names.
        /// </summary>
        [EnumValueName("release")]
        Release = -1,
        [EnumValueName("debug")]
        Trace = Debug,
        [EnumValueName("profile")]
        Script = Profile,
        [EnumValueName("all")]
        All = -2
    }

    public enum CachePolicy
    {
        NeverCache = 0,
        CacheUniqueBuild = 1,
        CacheUnique = 2
    }

    public enum ConvertDirection
    {
        Incoming = 0,
        Outgoing = 1
    }

    /// <summary>
    /// Convert is 1, MarshByLanguage is 2 and Marsh is 4, so ConvertAndMarshByLanguage is 3,
    /// ConvertAndMarsh is 5, and Skip is 0.
    /// </summary>
    public enum ConvertPolicy
    {
        // convert & marsh as specified in the langauge implementation
        ConvertAndMarshByLanguage = Convert | MarshByLanguage,
        ConvertAndMarsh = Convert | Marsh,

        Convert = 1 << 0,
        MarshByLanguage = 1 << 1,
        Marsh = 1 << 2,

        Skip = 0
    }

}
