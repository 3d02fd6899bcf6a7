/*
 * Carries no fields, so every instance is the same default value: the copy constructor copies
 * nothing, each operator returns a fresh default instance, and any two instances compare equal.
 */
using System;

namespace Rhino.Runtime.Code.Editing
{
    public struct EditorDiagnoseOptions : IEquatable<EditorDiagnoseOptions>
    {
        public EditorDiagnoseOptions(EditorDiagnoseOptions _)
        {
        }

        public static bool operator ==(EditorDiagnoseOptions l, EditorDiagnoseOptions r)
        {
            return l.Equals(r);
        }

        public static bool operator !=(EditorDiagnoseOptions l, EditorDiagnoseOptions r)
        {
            return !(l.Equals(r));
        }

        /// <summary>
        /// + is defined as |, so both spellings merge options, matching EditorFormatOptions.
        /// </summary>
        public static EditorDiagnoseOptions operator +(EditorDiagnoseOptions l, EditorDiagnoseOptions r)
        {
            return l | r;
        }

        public static EditorDiagnoseOptions operator -(EditorDiagnoseOptions _1, EditorDiagnoseOptions _2)
        {
            var res = new EditorDiagnoseOptions();
            return res;
        }

        public static EditorDiagnoseOptions operator &(EditorDiagnoseOptions _1, EditorDiagnoseOptions _2)
        {
            var res = new EditorDiagnoseOptions();
            return res;
        }

        public static EditorDiagnoseOptions operator |(EditorDiagnoseOptions _1, EditorDiagnoseOptions _2)
        {
            var res = new EditorDiagnoseOptions();
            return res;
        }

        /// <summary>
        /// Always true: with no fields there is nothing to tell two instances apart.
        /// </summary>
        public bool Equals(EditorDiagnoseOptions other)
        {
            var equals = true;
            return equals;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj is EditorDiagnoseOptions options)
                return this.Equals(options);

            // Reached only for another type; ValueType.Equals then returns false.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
