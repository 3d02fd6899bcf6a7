/*
 * Hover text with an optional source range, immutable once made. Empty, built by the private
 * constructor, is the only instance with empty text, because the public constructors reject null
 * or empty text and a null range.
 */
using System;

namespace Rhino.Runtime.Code.Languages
{
    public sealed class HoverInfo
    {
        public static HoverInfo Empty { get; } = new HoverInfo();

        public string Text { get; } = string.Empty;
        public Text.TextRange Range { get; } = Rhino.Runtime.Code.Text.TextRange.Empty;

        HoverInfo() { }

        public HoverInfo( string text)
        {
            if (string.IsNullOrEmpty(text))
                throw new ArgumentNullException(nameof(text));

            Text = text;
        }

        public HoverInfo(string text, Text.TextRange range) : this(text)
        {
            if (range is null)
                throw new ArgumentNullException(nameof(range));

            Range = range ?? Rhino.Runtime.Code.Text.TextRange.Empty;
        }

        /// <summary>
        /// Null-safe: two nulls are equal, and a null left side is unequal to any instance.
        /// </summary>
        public static bool operator ==(HoverInfo l, HoverInfo r) => l is null ? r is null : l.Equals(r);
        public static bool operator !=(HoverInfo l, HoverInfo r) => !(l == r);

        public bool Equals(HoverInfo other) => !(other is null) && Text == other.Text && Range == other.Range;
        public override bool Equals(object obj)
        {
            return (obj is HoverInfo o) && Equals(o);
        }

        /// <summary>
        /// Uses only Text, which Equals also compares, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode() => Text.GetHashCode();
    }
}
