/*
 * Declares the contracts for libraries of code and a few shared enums. An ILibrary exposes paths
 * and codes under a base Uri, can be walked one path at a time through ILibraryShelf, and has a
 * Changed event with an Events switch and an EventsFilter. IFastLibrary adds expanding and
 * reducing single paths, optionally through an ILibraryFilter. Progress interfaces and the target
 * architecture, OS and runtime enums sit alongside; each enum value carries an EnumValueName
 * giving its text name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
    public delegate void LibraryEventHandler(ILibrary library);

    public interface ILibrary : ISerializable, IEquatable<ILibrary>
    {
        Uri Base { get; }
        LanguageSpec LanguageSpec { get; }

        IEnumerable<ILibraryPath> GetPaths();
        IEnumerable<ICode> GetCodes();
        IEnumerable<ICode> GetCodes(ILibraryPath path);

        /// <summary>
        /// Traverse without a path and with one both return a shelf, which lists the paths and
        /// codes found at that one path.
        /// </summary>
        ILibraryShelf Traverse();
        ILibraryShelf Traverse(ILibraryPath path);

        bool ContainsCode(ICode code);
        bool ContainsCode(Guid id);

        ICode FindCode(ICode code);
        ICode FindCode(Guid id);

        /// <summary>
        /// Events is a switch, and EventsFilter picks whether Changed is about paths or about
        /// contents.
        /// </summary>
        bool Events { get; set; }
        LibraryEventFilter EventsFilter { get; set; }

        event LibraryEventHandler Changed;

        string Signature { get; }
    }

    public interface ILibraryPath : ISerializable, IEquatable<ILibraryPath>
    {
        LanguageSpec LanguageSpec { get; }

        Uri Uri { get; }

        bool IsBaseOf(ILibraryPath path);
        bool IsParentOf(ILibraryPath path);
        bool IsRoot { get; }
    }

    public interface ILibraryShelf : ISerializable, IEquatable<ILibraryShelf>
    {
        ILibraryPath Path { get; }

        IEnumerable<ILibraryPath> GetPaths();
        IEnumerable<ICode> GetCodes();
    }

    /// <summary>
    /// Expand takes an optional ILibraryFilter, and Reduce and IsExpanded work on the same paths.
    /// </summary>
    public interface IFastLibrary : ILibrary, ISerializable, IEquatable<ILibrary>
    {
        bool IsExpanded(ILibraryPath path);
        void Expand(ILibraryPath path);
        void Expand(ILibraryPath path, ILibraryFilter filter);
        void Reduce(ILibraryPath path);
    }

    /// <summary>
    /// A filter answers separately for paths and for codes.
    /// </summary>
    public interface ILibraryFilter
    {
        bool Matches(ILibraryPath path);
        bool Matches(ICode code);
    }

    public interface IProgressState
    {
        float Value { get; }
        string Message { get; }
    }

    /// <summary>
    /// IsReady, IsErrored and IsComplete are separate flags, and Progress gives a float value with
    /// a message.
    /// </summary>
    public interface IProgressStatus
    {
        bool IsReady { get; }
        bool IsErrored { get; }
        bool IsComplete { get; }

        IProgressState Progress { get; }
    }

    public interface IThisCode
    {
        void BeginThread(RunContext context);
    }

    /// <summary>
    /// These are the two choices for ILibrary.EventsFilter.
    /// </summary>
    public enum LibraryEventFilter
    {
        [EnumValueName("paths")]
        Paths = 0,

        [EnumValueName("contents")]
        Contents = 1
    }

    public enum TargetArchitecture
    {
        [EnumValueName("any")]
        Any = 0,
        [EnumValueName("x64")]
        X64 = 1,
        /// <summary>
        /// The values are explicit, so no member of this enum has the value 2.
        /// </summary>
        [EnumValueName("arm64")]
        Arm64 = 3
    }

    public enum TargetOS
    {
        [EnumValueName("any")]
        Any = 0,
        [EnumValueName("macOS")]
        macOS = 1,
        [EnumValueName("unix")]
        Unix = 2,
        [EnumValueName("linux")]
        Linux = 3,
        [EnumValueName("windows")]
        Windows = 4
    }

    public enum TargetRuntime
    {
        [EnumValueName("any")]
        Any = 0,
        [EnumValueName("netcore")]
        NETCoreApp = 1,
        [EnumValueName("netstandard")]
        NETStandard = 2,
        [EnumValueName("netframework")]
        NETFramework = 3
    }
}
