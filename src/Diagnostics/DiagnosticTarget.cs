/*
 * Names a place by file path plus DiagnosticLocation, with paths compared without regard to case,
 * so one file written in different casing counts as one target.
 */
using System;

namespace Rhino.Runtime.Code.Diagnostics
{
    public struct DiagnosticTarget : IEquatable<DiagnosticTarget>
    {
        public string Path { get; }
        public DiagnosticLocation Location { get; }

        public DiagnosticTarget(string path, DiagnosticLocation location)
        {
            // A null path becomes empty, so Equals and GetHashCode never see null.
            Path = path ?? String.Empty;
            Location = location;
        }

        /// <summary>
        /// Line and column default to 0 when a target names only a file.
        /// </summary>
        public DiagnosticTarget(string path, int lineNo = 0, int colNo = 0)
        {
            Path = path ?? String.Empty;
            Location = new DiagnosticLocation(lineNo, colNo);
        }

        public bool Equals(DiagnosticTarget other)
        {
            if (String.Compare(this.Path, other.Path, StringComparison.OrdinalIgnoreCase) == 0)
                return this.Location.Equals(other.Location);

            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj is DiagnosticTarget target)
                return this.Equals(target);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashes the path with the same ordinal ignore-case rule Equals uses, so "A.py" and
            // "a.py" at one location hash alike.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.Path) + this.Location.GetHashCode();
        }

        public override String ToString()
        {
            return $"{this.Path} {this.Location}";
        }
    }
}
