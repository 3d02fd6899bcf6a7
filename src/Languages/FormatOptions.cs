/*
 * Holds five formatting settings, an indent size and four switches, each of which may be unset
 * (null). It merges two sets field by field and saves only the set fields. | and + take the right
 * value unless it is null, and ^ does the same through HasValue checks. & keeps a value only where
 * both sides agree, and - keeps the left value only where they differ. With l.IndentSize = 4 and
 * r.IndentSize = 2: |, + and ^ give 2, & gives null, and - gives 4. With both at 4, & gives 4 and
 * - gives null.
 */
using System;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Languages
{
    public struct FormatOptions : IEquatable<FormatOptions>, ISerializable
    {
        /// <summary>
        /// Every setting is unset, so merging it with | or ^ on either side returns the other
        /// operand unchanged.
        /// </summary>
        public static FormatOptions Empty { get; } = new FormatOptions();

        /// <summary>
        /// Unsigned, so a negative indent cannot be stored; null leaves the choice to the other
        /// operand in a merge.
        /// </summary>
        public uint? IndentSize { get; set; }
        public bool? IndentWithSpaces { get; set; }
        /// <summary>
        /// InsertFinalNewline and TrimFinalNewline are independent fields; nothing here stops both
        /// from being true.
        /// </summary>
        public bool? InsertFinalNewline { get; set; }
        public bool? TrimFinalNewline { get; set; }
        public bool? TrimTrailingWhiteSpace { get; set; }

        public FormatOptions(FormatOptions options)
        {
            IndentSize = options.IndentSize;
            IndentWithSpaces = options.IndentWithSpaces;
            TrimTrailingWhiteSpace = options.TrimTrailingWhiteSpace;
            InsertFinalNewline = options.InsertFinalNewline;
            TrimFinalNewline = options.TrimFinalNewline;
        }

        public static bool operator ==(FormatOptions l, FormatOptions r) => l.Equals(r);
        public static bool operator !=(FormatOptions l, FormatOptions r) => !l.Equals(r);

        // add iff r.option && !l.option
        public static FormatOptions operator +(FormatOptions l, FormatOptions r) => l | r;
        // remove iff !r.option && l.option
        public static FormatOptions operator -(FormatOptions l, FormatOptions r) => new FormatOptions()
        {
            IndentSize = r.IndentSize == l.IndentSize ? null : l.IndentSize,
            IndentWithSpaces = r.IndentWithSpaces == l.IndentWithSpaces ? null : l.IndentWithSpaces,
            InsertFinalNewline = r.InsertFinalNewline == l.InsertFinalNewline ? null : l.InsertFinalNewline,
            TrimFinalNewline = r.TrimFinalNewline == l.TrimFinalNewline ? null : l.TrimFinalNewline,
            TrimTrailingWhiteSpace = r.TrimTrailingWhiteSpace == l.TrimTrailingWhiteSpace ? null : l.TrimTrailingWhiteSpace,
        };

        // effectively remove iff !l.option || !r.option
        public static FormatOptions operator &(FormatOptions l, FormatOptions r) => new FormatOptions()
        {
            IndentSize = r.IndentSize == l.IndentSize ? l.IndentSize : null,
            IndentWithSpaces = r.IndentWithSpaces == l.IndentWithSpaces ? l.IndentWithSpaces : null,
            InsertFinalNewline = r.InsertFinalNewline == l.InsertFinalNewline ? l.InsertFinalNewline : null,
            TrimFinalNewline = r.TrimFinalNewline == l.TrimFinalNewline ? l.TrimFinalNewline : null,
            TrimTrailingWhiteSpace = r.TrimTrailingWhiteSpace == l.TrimTrailingWhiteSpace ? l.TrimTrailingWhiteSpace : null,
        };

        // effectively add iff l.option || r.option
        public static FormatOptions operator |(FormatOptions l, FormatOptions r) => new FormatOptions()
        {
            IndentSize = r.IndentSize ?? l.IndentSize,
            IndentWithSpaces = r.IndentWithSpaces ?? l.IndentWithSpaces,
            InsertFinalNewline = r.InsertFinalNewline ?? l.InsertFinalNewline,
            TrimFinalNewline = r.TrimFinalNewline ?? l.TrimFinalNewline,
            TrimTrailingWhiteSpace = r.TrimTrailingWhiteSpace ?? l.TrimTrailingWhiteSpace,
        };

        // effectively replace iff r.option
        public static FormatOptions operator ^(FormatOptions l, FormatOptions r) => new FormatOptions()
        {
            IndentSize = r.IndentSize.HasValue ? r.IndentSize : l.IndentSize,
            IndentWithSpaces = r.IndentWithSpaces.HasValue ? r.IndentWithSpaces : l.IndentWithSpaces,
            InsertFinalNewline = r.InsertFinalNewline.HasValue ? r.InsertFinalNewline : l.InsertFinalNewline,
            TrimFinalNewline = r.TrimFinalNewline.HasValue ? r.TrimFinalNewline : l.TrimFinalNewline,
            TrimTrailingWhiteSpace = r.TrimTrailingWhiteSpace.HasValue ? r.TrimTrailingWhiteSpace : l.TrimTrailingWhiteSpace,
        };

        /// <summary>
        /// Compares every field, and each of them must also be folded into GetHashCode.
        /// </summary>
        public bool Equals(FormatOptions other) =>
            IndentSize == other.IndentSize &&
            IndentWithSpaces == other.IndentWithSpaces &&
            InsertFinalNewline == other.InsertFinalNewline &&
            TrimFinalNewline == other.TrimFinalNewline &&
            TrimTrailingWhiteSpace == other.TrimTrailingWhiteSpace;
        public override bool Equals(object obj)
        {
            if (obj is FormatOptions o)
                return Equals(o);
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example with only IndentSize = 4 set: 17 * 23 + 4 = 395, then each of the four
                // unset switches multiplies by 23 and adds -1, ending at 110524475.
                int hash = 17;
                hash = hash * 23 + IndentSize.GetHashCode();
                // Unset switches add -1, keeping null apart from false (0) and true (1).
                hash = hash * 23 + (IndentWithSpaces.HasValue ? IndentWithSpaces.Value.GetHashCode() : -1);
                hash = hash * 23 + (InsertFinalNewline.HasValue ? InsertFinalNewline.Value.GetHashCode() : -1);
                hash = hash * 23 + (TrimFinalNewline.HasValue ? TrimFinalNewline.Value.GetHashCode() : -1);
                hash = hash * 23 + (TrimTrailingWhiteSpace.HasValue ? TrimTrailingWhiteSpace.Value.GetHashCode() : -1);
                return hash;
            }
        }

        /// <summary>
        /// Keys differ from the property names (indentSpaces, trimFinalNewlines,
        /// trimTrailingSpaces) and must stay identical to those in Write, or saved values stop
        /// loading. A missing key leaves the field unchanged.
        /// </summary>
        public void Read(IReader reader)
        {
            if (reader.TryReadUInt32("indentSize", out var indentSize))
                IndentSize = indentSize;
            if (reader.TryReadBoolean("indentSpaces", out var indentSpaces))
                IndentWithSpaces = indentSpaces;
            if (reader.TryReadBoolean("insertFinalNewline", out var insertFinalNewline))
                InsertFinalNewline = insertFinalNewline;
            if (reader.TryReadBoolean("trimFinalNewlines", out var trimFinalNewlines))
                TrimFinalNewline = trimFinalNewlines;
            if (reader.TryReadBoolean("trimTrailingSpaces", out var trimTrailingSpaces))
                TrimTrailingWhiteSpace = trimTrailingSpaces;
        }

        /// <summary>
        /// Only set values are written, so an unset field round-trips as a missing key rather than
        /// as a default value.
        /// </summary>
        public void Write(IWriter writer)
        {
            if (IndentSize.HasValue)
                writer.WriteUInt32("indentSize", IndentSize.Value);
            if (IndentWithSpaces.HasValue)
                writer.WriteBoolean("indentSpaces", IndentWithSpaces.Value);
            if (InsertFinalNewline.HasValue)
                writer.WriteBoolean("insertFinalNewline", InsertFinalNewline.Value);
            if (TrimFinalNewline.HasValue)
                writer.WriteBoolean("trimFinalNewlines", TrimFinalNewline.Value);
            if (TrimTrailingWhiteSpace.HasValue)
                writer.WriteBoolean("trimTrailingSpaces", TrimTrailingWhiteSpace.Value);
        }
    }
}
