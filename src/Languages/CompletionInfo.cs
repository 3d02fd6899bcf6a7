/*
 * Describes one completion entry as an immutable value. Every shorter constructor forwards to the
 * eight-argument one. When arguments are left out, it fills filter text, commit text and then sort
 * text with the entry text, and the range with TextRange.Empty; the comment above each constructor
 * says which. Equality and hashing use only some of the fields, so entries that differ only in
 * Detail, FilterText or Range count as the same.
 */
using System;

namespace Rhino.Runtime.Code.Languages
{
    public readonly struct CompletionInfo : IEquatable<CompletionInfo>
    {
        /// <summary>
        /// Never null or empty on an instance made through a constructor.
        /// </summary>
        public string Text { get; }
        public string Detail { get; }
        public string Description { get; }
        public string SortText { get; }
        public string FilterText { get; }
        public string CommitText { get; }
        public CompletionKind Kind { get; }
        /// <summary>
        /// Holds TextRange.Empty, never null, when a constructor was given no range.
        /// </summary>
        public Text.TextRange Range { get; }

        // primary constructor. All 8 args
        public CompletionInfo(string text, string detail, string description, string sortText, string filterText, string commitText, CompletionKind kind, Text.TextRange range)
        {
            // Empty strings are rejected too, though the exception type names only null. Detail,
            // description and range are the only arguments allowed to be null.
            if (string.IsNullOrEmpty(text))
                throw new ArgumentNullException(nameof(text));

            if(string.IsNullOrEmpty(sortText))
                throw new ArgumentNullException(nameof(sortText));

            if (string.IsNullOrEmpty(filterText))
                throw new ArgumentNullException(nameof(filterText));

            if (string.IsNullOrEmpty(commitText))
                throw new ArgumentNullException(nameof(commitText));

            Text = text;
            // Null detail and description become empty strings, so readers need no null checks.
            Detail = detail ?? string.Empty;
            Description = description ?? string.Empty;
            SortText = sortText;
            FilterText = filterText;
            CommitText = commitText;
            Kind = kind;
            // A null range from a caller becomes TextRange.Empty, matching the shorter
            // constructors that pass it directly.
            Range = range ?? Rhino.Runtime.Code.Text.TextRange.Empty;
        }

        // No Range
        public CompletionInfo(string text, string detail, string description, string sortText, string filterText, string commitText, CompletionKind kind) : this(text, detail, description, sortText, filterText, commitText, kind, Rhino.Runtime.Code.Text.TextRange.Empty)
        {

        }
        // Filter = Text.
        public CompletionInfo(string text, string detail, string description, string sortText, string commitText, CompletionKind kind, Text.TextRange range) : this(text, detail, description, sortText, text, commitText, kind, range) { }

        // Filter = Text
        public CompletionInfo(string text, string detail, string description, string sortText, string commitText, CompletionKind kind) : this(text, detail, description, sortText, text, commitText, kind, Rhino.Runtime.Code.Text.TextRange.Empty)
        {

        }
        // Filter = Text, Commit = Text
        public CompletionInfo(string text, string detail, string description, string sortText, CompletionKind kind, Text.TextRange range) : this(text, detail, description, sortText, text, text, kind, range)
        {

        }
        // Filter = Text, Commit = Text, No Range
        public CompletionInfo(string text, string detail, string description, string sortText, CompletionKind kind) : this(text, detail, description, sortText, text, text, kind, Rhino.Runtime.Code.Text.TextRange.Empty)
        {

        }
        // Filter = Text, Commit = Text, SortText = Text
        public CompletionInfo(string text, string detail, string description, CompletionKind kind, Text.TextRange range) : this(text, detail, description, text, text, text, kind, range)
        {

        }
        // Filter = Text, Commit = Text, SortText = Text, No Range
        public CompletionInfo(string text, string detail, string description, CompletionKind kind) : this(text, detail, description, text, text, text, kind, Rhino.Runtime.Code.Text.TextRange.Empty) { }

        // None
        public CompletionInfo(string text, CompletionKind kind, Text.TextRange range) : this(text, string.Empty, string.Empty, text, text, text, kind, range) { }

        // None, no Range
        public CompletionInfo(string text, CompletionKind kind) : this(text, string.Empty, string.Empty, text, text, text, kind, Rhino.Runtime.Code.Text.TextRange.Empty) { }

        public static bool operator ==(CompletionInfo l, CompletionInfo r) => l.Equals(r);
        public static bool operator !=(CompletionInfo l, CompletionInfo r) => !l.Equals(r);

        /// <summary>
        /// Detail, FilterText and Range take no part. For example, two entries with the same text,
        /// description, sort text, commit text and kind but different ranges compare equal.
        /// </summary>
        public bool Equals(CompletionInfo other) => Text == other.Text && Description == other.Description && SortText == other.SortText && CommitText == other.CommitText && Kind == other.Kind;
        public override bool Equals(object obj)
        {
            if (obj is CompletionInfo o)
                return Equals(o);
            return false;
        }

        /// <summary>
        /// Hashes only Text and Kind, both of which Equals also checks, so equal entries always get
        /// equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Example: hash = (17 * 23 + Text hash) * 23 + Kind hash, wrapping on overflow
                // inside unchecked.
                int hash = 17;
                hash = hash * 23 + Text.GetHashCode();
                hash = hash * 23 + Kind.GetHashCode();
                return hash;
            }
        }
    }
}
