/*
 * Event payloads for storage changes. The base carries the change kind and the address. The
 * read-only change records the flag before and after, and for a rename, Uri holds the old address
 * and RenamedUri the new one.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  public class StorageChangedEventArgs: StorageEventArgs
  {
    public StorageChangeKind Kind { get; }

    public Uri Uri { get; }

    /// <summary>
    /// Neither argument is checked, so Uri may be null.
    /// </summary>
    public StorageChangedEventArgs(StorageChangeKind kind, Uri uri)
    {
      this.Kind = kind;
      this.Uri = uri;
    }
  }

  public class StorageReadOnlyChangedEventArgs: StorageChangedEventArgs
  {
    public bool Before { get; }

    public bool After { get; }

    public StorageReadOnlyChangedEventArgs(Uri uri, bool before, bool after)
      : base(StorageChangeKind.ReadOnlyChanged, uri)
    {
      this.Before = before;
      this.After = after;
    }
  }

  public class StorageRenamedEventArgs: StorageChangedEventArgs
  {
    public Uri RenamedUri { get; }

    public StorageRenamedEventArgs(Uri from, Uri to)
      : base(StorageChangeKind.Renamed, from)
    {
      this.RenamedUri = to;
    }
  }
}
