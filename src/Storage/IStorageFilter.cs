/*
 * Describes a storage filter with a description, a read-only flag and a Matches test against an
 * IStorage.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
    public interface IStorageFilter : IEquatable<IStorageFilter>
    {
        string Description { get; }
        bool IsReadOnly { get; }
        bool Matches(IStorage storage);
    }
}
