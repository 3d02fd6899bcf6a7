/*
 * Flag attributes and kinds for the entries of an editor library.
 */
using System;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Editing
{
    /// <summary>
    /// Attributes combine bitwise, for example Static | ReadOnly is 3; Empty means no flags.
    /// </summary>
    [Flags]
    public enum EditorLibraryAttribute
    {
        [EnumValueName("empty")]
        Empty = 0,

        [EnumValueName("static")]
        Static = 1 << 0,
        [EnumValueName("readOnly")]
        ReadOnly = 1 << 1,
        [EnumValueName("writeOnly")]
        WriteOnly = 1 << 2,
    }

    public enum EditorLibraryKind
    {
        Module = 0,
        Namespace = 1,
        Class = 2,
        Struct = 4,
        Union = 8,
        Enum = 16,
        Field = 32,
        Property = 64,
        Constructor = 128,
        Method = 256,
        Event = 512,
        Constant = 1024,
        /// <summary>
        /// All ORs together every kind except Module; since Module is 0, it would add nothing to
        /// the combination anyway.
        /// </summary>
        All = Namespace | Class | Struct | Union | Enum | Field | Property | Constructor | Method | Event | Constant
    }
}
