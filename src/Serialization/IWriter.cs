/*
 * Declares the write side of serialization. Each supported kind has four methods: a single value,
 * a sequence, and the same two with a leading name. The kinds are byte, signed and unsigned 32-
 * and 64-bit integers, float, double, decimal, string, bool, Uri, Guid, DateTime, Version, any
 * enum and any ISerializable. The named forms share the method name with the unnamed ones and
 * differ only by the extra string argument.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Serialization
{
    public interface IWriter
    {
        /// <summary>
        /// Sequence forms take IEnumerable, so a list, an array or a LINQ query can be passed as
        /// is.
        /// </summary>
        void WriteByte(byte value);
        void WriteByteArray(IEnumerable<byte> array);
        void WriteByte(string name, byte value);
        void WriteByteArray(string name, IEnumerable<byte> array);
        void WriteInt32(int value);
        void WriteInt32Array(IEnumerable<int> array);
        void WriteInt32(string name, int value);
        void WriteInt32Array(string name, IEnumerable<int> array);
        /// <summary>
        /// Signed and unsigned widths are separate methods, so a value such as 4000000000 needs
        /// WriteUInt32, since it exceeds int.MaxValue (2147483647).
        /// </summary>
        void WriteUInt32(uint value);
        void WriteUInt32Array(IEnumerable<uint> array);
        void WriteUInt32(string name, uint value);
        void WriteUInt32Array(string name, IEnumerable<uint> array);
        void WriteInt64(long value);
        void WriteInt64Array(IEnumerable<long> array);
        void WriteInt64(string name, long value);
        void WriteInt64Array(string name, IEnumerable<long> array);
        void WriteUInt64(ulong value);
        void WriteUInt64Array(IEnumerable<ulong> array);
        void WriteUInt64(string name, ulong value);
        void WriteUInt64Array(string name, IEnumerable<ulong> array);
        void WriteFloat(float value);
        void WriteFloatArray(IEnumerable<float> array);
        void WriteFloat(string name, float value);
        void WriteFloatArray(string name, IEnumerable<float> array);
        void WriteDouble(double value);
        void WriteDoubleArray(IEnumerable<double> array);
        void WriteDouble(string name, double value);
        void WriteDoubleArray(string name, IEnumerable<double> array);
        void WriteDecimal(decimal value);
        void WriteDecimalArray(IEnumerable<decimal> array);
        void WriteDecimal(string name, decimal value);
        void WriteDecimalArray(string name, IEnumerable<decimal> array);
        void WriteString(string value);
        void WriteStringArray(IEnumerable<string> array);
        /// <summary>
        /// With two string arguments, the first is the name and the second the value;
        /// WriteString("a", "b") binds here, not to the one-argument form.
        /// </summary>
        void WriteString(string name, string value);
        void WriteStringArray(string name, IEnumerable<string> array);
        void WriteBoolean(bool value);
        void WriteBooleanArray(IEnumerable<bool> array);
        void WriteBoolean(string name, bool value);
        void WriteBooleanArray(string name, IEnumerable<bool> array);
        void WriteUri(Uri value);
        void WriteUriArray(IEnumerable<Uri> array);
        void WriteUri(string name, Uri value);
        void WriteUriArray(string name, IEnumerable<Uri> array);
        void WriteGuid(Guid value);
        void WriteGuidArray(IEnumerable<Guid> array);
        void WriteGuid(string name, Guid value);
        void WriteGuidArray(string name, IEnumerable<Guid> array);
        void WriteDateTime(DateTime value);
        void WriteDateTimeArray(IEnumerable<DateTime> array);
        void WriteDateTime(string name, DateTime value);
        void WriteDateTimeArray(string name, IEnumerable<DateTime> array);
        void WriteVersion(Version value);
        void WriteVersionArray(IEnumerable<Version> array);
        void WriteVersion(string name, Version value);
        void WriteVersionArray(string name, IEnumerable<Version> array);
        /// <summary>
        /// The struct and Enum constraints together accept any concrete enum type but reject
        /// System.Enum itself and nullable enums.
        /// </summary>
        void WriteEnum<T>(T value) where T : struct, Enum;
        void WriteEnumArray<T>(IEnumerable<T> array) where T : struct, Enum;
        void WriteEnum<T>(string name, T value) where T : struct, Enum;
        void WriteEnumArray<T>(string name, IEnumerable<T> array) where T : struct, Enum;
        /// <summary>
        /// Composite values go through Write&lt;T&gt; and WriteArray&lt;T&gt;, constrained to
        /// ISerializable, which itself declares Write(IWriter).
        /// </summary>
        void Write<T>(T value) where T : ISerializable;
        void WriteArray<T>(IEnumerable<T> array) where T : ISerializable;
        void Write<T>(string name, T value) where T : ISerializable;
        void WriteArray<T>(string name, IEnumerable<T> array) where T : ISerializable;
    }
}
