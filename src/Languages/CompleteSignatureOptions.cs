/*
 * Signature-completion option set with no fields. It offers the same operators, equality and
 * serialization members as the other option structs, but every operator returns an empty instance
 * and Read and Write do nothing.
 */
using System;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Languages
{
    public struct CompleteSignatureOptions : IEquatable<CompleteSignatureOptions>, ISerializable
    {
        /// <summary>
        /// Has no state, so it holds nothing that could differ from any other instance.
        /// </summary>
        public static CompleteSignatureOptions Empty { get; } = new CompleteSignatureOptions();

        /// <summary>
        /// There are no fields, so nothing is copied.
        /// </summary>
        public CompleteSignatureOptions(CompleteSignatureOptions options) { }

        public static bool operator ==(CompleteSignatureOptions l, CompleteSignatureOptions r) => l.Equals(r);
        public static bool operator !=(CompleteSignatureOptions l, CompleteSignatureOptions r) => !l.Equals(r);

        // add iff r.option && !l.option
        public static CompleteSignatureOptions operator +(CompleteSignatureOptions l, CompleteSignatureOptions r) => l | r;
        // remove iff !r.option && l.option
        public static CompleteSignatureOptions operator -(CompleteSignatureOptions l, CompleteSignatureOptions r) => new CompleteSignatureOptions()
        {
        };

        // effectively remove iff !l.option || !r.option
        public static CompleteSignatureOptions operator &(CompleteSignatureOptions l, CompleteSignatureOptions r) => new CompleteSignatureOptions()
        {
        };

        // effectively add iff l.option || r.option
        public static CompleteSignatureOptions operator |(CompleteSignatureOptions l, CompleteSignatureOptions r) => new CompleteSignatureOptions()
        {
        };

        // effectively replace iff r.option
        public static CompleteSignatureOptions operator ^(CompleteSignatureOptions l, CompleteSignatureOptions r) => new CompleteSignatureOptions()
        {
        };

        /// <summary>
        /// Compares hash codes, which come from the default value-type hash because the struct
        /// declares no fields of its own.
        /// </summary>
        public bool Equals(CompleteSignatureOptions other) => GetHashCode() == other.GetHashCode();
        public override bool Equals(object obj)
        {
            if (obj is CompleteSignatureOptions o)
                return Equals(o);
            return false;
        }

        public override int GetHashCode()
        {
            // Calls the default value-type hash; no fields are folded in here.
            return base.GetHashCode();
        }

        /// <summary>
        /// No keys are read; the struct has nothing to restore.
        /// </summary>
        public void Read(IReader reader)
        {
           
        }

        /// <summary>
        /// Writes nothing, so a saved instance produces no keys.
        /// </summary>
        public void Write(IWriter writer)
        {
            
        }
    }
}
