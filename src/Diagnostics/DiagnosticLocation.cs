/*
 * Value type holding a line and column, compared field by field and printed as [line,column].
 */
using System;

namespace Rhino.Runtime.Code.Diagnostics
{
    public struct DiagnosticLocation : IEquatable<DiagnosticLocation>
    {
        public int LineNumber { get; set; }
        public int ColumnNumber { get; set; }

        public DiagnosticLocation(int lineNo, int colNo)
        {
            LineNumber = lineNo;
            ColumnNumber = colNo;
        }

        public bool Equals(DiagnosticLocation other)
        {
            return this.LineNumber == other.LineNumber && this.ColumnNumber == other.ColumnNumber;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) 
                return false;

            if (obj is DiagnosticLocation location)
                return this.Equals(location);

            // Reached only for a non-DiagnosticLocation object; ValueType.Equals then returns
            // false because the types differ.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Sum of the two numbers, so swapped pairs such as (3,5) and (5,3) share hash 8;
            // Equals still tells them apart.
            return this.LineNumber + this.ColumnNumber;
        }

        public override String ToString()
        {
            return $"[{LineNumber},{ColumnNumber}]";
        }
    }
}
