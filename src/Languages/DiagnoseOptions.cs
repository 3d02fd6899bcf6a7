/*
 * Holds four diagnostic severity switches, each true, false or unset (null), merges two sets one
 * field at a time, and saves only the set fields. | and + take the right value unless it is null,
 * and ^ does the same. & keeps a value only where both sides agree, and - keeps the left value
 * only where they differ. With l.Errors = true and r.Errors = null: |, + and ^ give true, & gives
 * null, and - gives true.
 */
using System;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Languages
{
    public struct DiagnoseOptions : IEquatable<DiagnoseOptions>, ISerializable
    {
        /// <summary>
        /// All fields are unset, so Empty | x and x | Empty both equal x.
        /// </summary>
        public static DiagnoseOptions Empty { get; } = new DiagnoseOptions();

        /// <summary>
        /// Null means no opinion: merges fall back to the other operand instead of overriding it.
        /// </summary>
        public bool? Errors { get; set; }
        public bool? Warnings { get; set; }
        public bool? Infos { get; set; }
        public bool? Hints { get; set; }

        public DiagnoseOptions(DiagnoseOptions options)
        {
            Errors = options.Errors;
            Warnings = options.Warnings;
            Infos = options.Infos;
            Hints = options.Hints;
        }

        public static bool operator ==(DiagnoseOptions l, DiagnoseOptions r) => l.Equals(r);
        public static bool operator !=(DiagnoseOptions l, DiagnoseOptions r) => !l.Equals(r);

        // add iff r.option && !l.option
        public static DiagnoseOptions operator +(DiagnoseOptions l, DiagnoseOptions r) => l | r;
        // remove iff !r.option && l.option
        public static DiagnoseOptions operator -(DiagnoseOptions l, DiagnoseOptions r) => new DiagnoseOptions()
        {
            Errors = r.Errors == l.Errors ? null : l.Errors,
            Warnings = r.Warnings == l.Warnings ? null : l.Warnings,
            Infos = r.Infos == l.Infos ? null : l.Infos,
            Hints = r.Hints == l.Hints ? null : l.Hints,
        };

        // effectively remove iff !l.option || !r.option
        public static DiagnoseOptions operator &(DiagnoseOptions l, DiagnoseOptions r) => new DiagnoseOptions()
        {
            Errors = r.Errors == l.Errors ? l.Errors : null,
            Warnings = r.Warnings == l.Warnings ? l.Warnings : null,
            Infos = r.Infos == l.Infos ? l.Infos : null,
            Hints = r.Hints == l.Hints ? l.Hints : null,
        };

        // effectively add iff l.option || r.option
        public static DiagnoseOptions operator |(DiagnoseOptions l, DiagnoseOptions r) => new DiagnoseOptions()
        {
            Errors = r.Errors ?? l.Errors,
            Warnings = r.Warnings ?? l.Warnings,
            Infos = r.Infos ?? l.Infos,
            Hints = r.Hints ?? l.Hints,
        };

        // effectively replace iff r.option
        public static DiagnoseOptions operator ^(DiagnoseOptions l, DiagnoseOptions r) => new DiagnoseOptions()
        {
            Errors = r.Errors ?? l.Errors,
            Warnings = r.Warnings ?? l.Warnings,
            Infos = r.Infos ?? l.Infos,
            Hints= r.Hints ?? l.Hints
        };

        /// <summary>
        /// Compares hash codes. Null, false and true map to -1, 0 and 1, and each field has its own
        /// power-of-23 weight, so distinct combinations never collide and this matches
        /// field-by-field equality.
        /// </summary>
        public bool Equals(DiagnoseOptions other) => GetHashCode() == other.GetHashCode();
        public override bool Equals(object obj)
        {
            if (obj is DiagnoseOptions o)
                return Equals(o);
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: Errors true, Warnings false and the rest null gives ((392 * 23 + 0) *
                // 23 - 1) * 23 - 1 = 4769440.
                int hash = 17;
                hash = hash * 23 + (Errors.HasValue ? Errors.Value.GetHashCode() : -1);
                hash = hash * 23 + (Warnings.HasValue ? Warnings.Value.GetHashCode() : -1);
                hash = hash * 23 + (Infos.HasValue ? Infos.Value.GetHashCode() : -1);
                hash = hash * 23 + (Hints.HasValue ? Hints.Value.GetHashCode() : -1);
                return hash;
            }
        }

        /// <summary>
        /// Keys absent from the reader leave the current value in place, so this overlays only the
        /// stored keys onto the instance.
        /// </summary>
        public void Read(IReader reader)
        {
            if(reader.TryReadBoolean("errors", out var errors))
                Errors = errors;
            if (reader.TryReadBoolean("warnings", out var warnings))
                Warnings = warnings;
            if (reader.TryReadBoolean("infos", out var infos))
                Infos = infos;
            if (reader.TryReadBoolean("hints", out var hints))
                Hints = hints;
        }

        /// <summary>
        /// Unset fields write no key, and a later Read turns that back into null on a fresh
        /// instance.
        /// </summary>
        public void Write(IWriter writer)
        {
            if (Errors.HasValue)
                writer.WriteBoolean("errors", Errors.Value);
            if (Warnings.HasValue)
                writer.WriteBoolean("warnings", Warnings.Value);
            if (Infos.HasValue)
                writer.WriteBoolean("infos", Infos.Value);
            if (Hints.HasValue)
                writer.WriteBoolean("hints", Hints.Value);
        }
    }
}
