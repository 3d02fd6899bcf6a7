/*
 * Font family and size compared by value; EditContext sends a changed one to the control through
 * SetFontAsync.
 */
using System;

namespace Rhino.Runtime.Code.Editing
{
    public struct EditorFont : IEquatable<EditorFont>
    {
        public string Family { get; set; }
        public float Size { get; set; }

        public EditorFont(string family, float size)
        {
            Family = family;
            Size = size;
        }

        public EditorFont(EditorFont font)
        {
            Family = font.Family;
            Size = font.Size;
        }

        public static bool operator ==(EditorFont l, EditorFont r)
        {
            return l.Equals(r);
        }

        public static bool operator !=(EditorFont l, EditorFont r)
        {
            return !(l.Equals(r));
        }

        public bool Equals(EditorFont other)
        {
            // Family uses ordinal, case-sensitive string ==, and Size uses exact float equality,
            // so 12f and 12.0001f differ.
            return Family == other.Family && Size == other.Size;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj is EditorFont font)
                return this.Equals(font);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines fields as hash*23+next from a seed of 17, letting overflow wrap; a null
                // Family contributes 0.
                int hash = 17;
                hash = hash * 23 + (Family is null ? 0 : Family.GetHashCode());
                hash = hash * 23 + Size.GetHashCode();
                return hash;
            }
        }
    }
}
