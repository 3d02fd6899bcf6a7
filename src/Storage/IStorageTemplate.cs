/*
 * Identifies storage by Uri and title, compared through IEquatable.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
    public interface IStorageTemplate : IEquatable<IStorageTemplate>
    {
        string Uri { get; }
        string Title { get; }
    }
}
