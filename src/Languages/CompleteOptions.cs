/*
 * Holds three completion switches that may each be unset (null), merges two sets field by field,
 * and saves only the fields that are set. | and + take the right value unless it is null, and ^
 * does the same. & keeps a value only where both sides agree, and - keeps the left value only
 * where the sides differ. For l.WordBased = true and r.WordBased = false: | gives false, & gives
 * null, - gives true.
 */
using System;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Languages
{
    public struct CompleteOptions : IEquatable<CompleteOptions>, ISerializable
    {
        /// <summary>
        /// Every field is null, so Empty | x and x | Empty both return x, and the same holds for ^.
        /// </summary>
        public static CompleteOptions Empty { get; } = new CompleteOptions();

        public bool? WordBased { get; set; }
        public bool? Nested { get; set; }
        public bool? Snippets { get; set; }

        public CompleteOptions(CompleteOptions options)
        {
            WordBased = options.WordBased;
            Nested = options.Nested;
            Snippets = options.Snippets;
        }

        public static bool operator ==(CompleteOptions l, CompleteOptions r) => l.Equals(r);
        public static bool operator !=(CompleteOptions l, CompleteOptions r) => !l.Equals(r);

        // add iff r.option && !l.option
        public static CompleteOptions operator +(CompleteOptions l, CompleteOptions r) => l | r;
        // remove iff !r.option && l.option
        public static CompleteOptions operator -(CompleteOptions l, CompleteOptions r) => new CompleteOptions()
        {
            WordBased = r.WordBased == l.WordBased ? null : l.WordBased,
            Nested = r.Nested == l.Nested ? null : l.Nested,
            Snippets = r.Snippets == l.Snippets ? null : l.Snippets,
        };

        // effectively remove iff !l.option || !r.option
        public static CompleteOptions operator &(CompleteOptions l, CompleteOptions r) => new CompleteOptions()
        {
            WordBased = r.WordBased == l.WordBased ? l.WordBased : null,
            Nested = r.Nested == l.Nested ? l.Nested : null,
            Snippets = r.Snippets == l.Snippets ? l.Snippets : null,
        };

        // effectively add iff l.option || r.option
        public static CompleteOptions operator |(CompleteOptions l, CompleteOptions r) => new CompleteOptions()
        {
            WordBased = r.WordBased ?? l.WordBased,
            Nested = r.Nested ?? l.Nested,
            Snippets = r.Snippets ?? l.Snippets,
        };

        // effectively replace iff r.option
        public static CompleteOptions operator ^(CompleteOptions l, CompleteOptions r) => new CompleteOptions()
        {
            WordBased = r.WordBased ?? l.WordBased,
            Nested = r.Nested ?? l.Nested,
            Snippets = r.Snippets ?? l.Snippets
        };

        /// <summary>
        /// Compares hash codes. Null, false and true map to -1, 0 and 1, and each field is weighted
        /// by a different power of 23, so different combinations of these three fields never share
        /// a hash.
        /// </summary>
        public bool Equals(CompleteOptions other) => GetHashCode() == other.GetHashCode();
        public override bool Equals(object obj)
        {
            if (obj is CompleteOptions o)
                return Equals(o);
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: WordBased true and the others null gives ((391 + 1) * 23 - 1) * 23 - 1
                // = 207344.
                int hash = 17;
                hash = hash * 23 + (WordBased.HasValue ? WordBased.Value.GetHashCode() : -1);
                hash = hash * 23 + (Nested.HasValue ? Nested.Value.GetHashCode() : -1);
                hash = hash * 23 + (Snippets.HasValue ? Snippets.Value.GetHashCode() : -1);
                return hash;
            }
        }

        /// <summary>
        /// A missing key leaves that field as it was, so reading into a filled instance overlays
        /// only the stored keys.
        /// </summary>
        public void Read(IReader reader)
        {
            if (reader.TryReadBoolean("wordBased", out var wordBased))
                WordBased = wordBased;
            if (reader.TryReadBoolean("nested", out var nested))
                Nested = nested;
            if (reader.TryReadBoolean("snippets", out var snippets))
                Snippets = snippets;
        }

        /// <summary>
        /// Unset fields are skipped rather than written as false, so reading the output into a new
        /// instance restores them as null.
        /// </summary>
        public void Write(IWriter writer)
        {
            if (WordBased.HasValue)
                writer.WriteBoolean("wordBased", WordBased.Value);
            if (Nested.HasValue)
                writer.WriteBoolean("nested", Nested.Value);
            if (Snippets.HasValue)
                writer.WriteBoolean("snippets", Snippets.Value);
        }
    }
}
