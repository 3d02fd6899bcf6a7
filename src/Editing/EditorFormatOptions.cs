/*
 * Optional formatting settings in which null means not set, with operators that combine two sets
 * field by field; EditContext passes one to the language support's Format. | lets the right side's
 * set values override the left, & keeps only values both sides agree on, and - keeps the left's
 * values that differ from the right.
 */
using System;

namespace Rhino.Runtime.Code.Editing
{
    public struct EditorFormatOptions : IEquatable<EditorFormatOptions>
    {
        public uint? TabSize { get; set; }
        public bool? IndentWithSpaces { get; set; }
        public bool? TrailingWhitespace { get; set; }
        public bool? InsertFinalNewline { get; set; }
        public bool? TrimFinalNewline { get; set; }

        public EditorFormatOptions(EditorFormatOptions options)
        {
            TabSize = options.TabSize;
            IndentWithSpaces = options.IndentWithSpaces;
            TrailingWhitespace = options.TrailingWhitespace;
            InsertFinalNewline = options.InsertFinalNewline;
            TrimFinalNewline = options.TrimFinalNewline;
        }

        public static bool operator ==(EditorFormatOptions l, EditorFormatOptions r)
        {
            return l.Equals(r);
        }

        public static bool operator !=(EditorFormatOptions l, EditorFormatOptions r)
        {
            return !(l.Equals(r));
        }

        /// <summary>
        /// + is an alias for |, so a + b lets b's set values win.
        /// </summary>
        public static EditorFormatOptions operator +(EditorFormatOptions l, EditorFormatOptions r)
        {
            return l | r;
        }

        public static EditorFormatOptions operator -(EditorFormatOptions l, EditorFormatOptions r)
        {
            var res = new EditorFormatOptions();
            // Keeps l's value where the two differ and null where they match: l.TabSize 4 with
            // r.TabSize 2 gives 4, 4 and 4 give null, 4 and null give 4.
            res.TabSize = (r.TabSize == l.TabSize) ? res.TabSize : l.TabSize;
            res.IndentWithSpaces = (r.IndentWithSpaces == l.IndentWithSpaces) ? res.IndentWithSpaces : l.IndentWithSpaces;
            res.TrailingWhitespace = (r.TrailingWhitespace == l.TrailingWhitespace) ? res.TrailingWhitespace : l.TrailingWhitespace;
            res.InsertFinalNewline = (r.InsertFinalNewline == l.InsertFinalNewline) ? res.InsertFinalNewline : l.InsertFinalNewline;
            res.TrimFinalNewline = (r.TrimFinalNewline == l.TrimFinalNewline) ? res.TrimFinalNewline : l.TrimFinalNewline;
            return res;
        }

        public static EditorFormatOptions operator &(EditorFormatOptions l, EditorFormatOptions r)
        {
            var res = new EditorFormatOptions();
            // Keeps l's value only where both match, else null: 4 and 4 give 4, 4 and 2 give null,
            // and two nulls give null.
            res.TabSize = (r.TabSize == l.TabSize) ? l.TabSize : res.TabSize;
            res.IndentWithSpaces = (r.IndentWithSpaces == l.IndentWithSpaces) ? l.IndentWithSpaces : res.IndentWithSpaces;
            res.TrailingWhitespace = (r.TrailingWhitespace == l.TrailingWhitespace) ? l.TrailingWhitespace : res.TrailingWhitespace;
            res.InsertFinalNewline = (r.InsertFinalNewline == l.InsertFinalNewline) ? l.InsertFinalNewline : res.InsertFinalNewline;
            res.TrimFinalNewline = (r.TrimFinalNewline == l.TrimFinalNewline) ? l.TrimFinalNewline : res.TrimFinalNewline;
            return res;
        }

        public static EditorFormatOptions operator |(EditorFormatOptions l, EditorFormatOptions r)
        {
            var res = new EditorFormatOptions();
            // r wins whenever it is set, else l is kept, so the operator is not symmetric: l 4
            // with r null gives 4, l 4 with r 2 gives 2.
            res.TabSize = r.TabSize != null ? r.TabSize : l.TabSize;
            res.IndentWithSpaces = r.IndentWithSpaces != null ? r.IndentWithSpaces : l.IndentWithSpaces;
            res.TrailingWhitespace = r.TrailingWhitespace != null ? r.TrailingWhitespace : l.TrailingWhitespace;
            res.InsertFinalNewline = r.InsertFinalNewline != null ? r.InsertFinalNewline : l.InsertFinalNewline;
            res.TrimFinalNewline = r.TrimFinalNewline != null ? r.TrimFinalNewline : l.TrimFinalNewline;
            return res;
        }

        public bool Equals(EditorFormatOptions other)
        {
            // Nullable == treats two nulls as equal and null as unequal to any value, so an unset
            // field differs from one set to false.
            return TabSize == other.TabSize
                && IndentWithSpaces == other.IndentWithSpaces
                && TrailingWhitespace == other.TrailingWhitespace
                && InsertFinalNewline == other.InsertFinalNewline
                && TrimFinalNewline == other.TrimFinalNewline;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj is EditorFormatOptions options)
                return this.Equals(options);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + TabSize.GetHashCode();
                // Unset bools add -1, so they hash apart from false (0) and true (1); TabSize uses
                // Nullable's own hash, which is 0 when unset.
                hash = hash * 23 + (IndentWithSpaces != null ? IndentWithSpaces.GetHashCode() : -1);
                hash = hash * 23 + (TrailingWhitespace != null ? TrailingWhitespace.GetHashCode() : -1);
                hash = hash * 23 + (InsertFinalNewline != null ? InsertFinalNewline.GetHashCode() : -1);
                hash = hash * 23 + (TrimFinalNewline != null ? TrimFinalNewline.GetHashCode() : -1);
                return hash;
            }
        }
    }
}
