/*
 * Abstract base for storage filters that holds a display description and a read-only flag, leaving
 * matching and filter equality to subclasses.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  public abstract class StorageFilter : IStorageFilter
  {
    public string Description { get; protected set; }
    public bool IsReadOnly { get; protected set; }

    /// <summary>
    /// Leaves Description null and IsReadOnly false.
    /// </summary>
    protected StorageFilter()
    {
    }

    /// <summary>
    /// Rejects a null, empty or whitespace description with ArgumentException.
    /// </summary>
    protected StorageFilter(string description, bool readOnly)
    {
      if (string.IsNullOrWhiteSpace(description))
        throw new ArgumentException(nameof(description));

      Description = description;
      IsReadOnly = readOnly;
    }

    protected StorageFilter(StorageFilter filter)
    {
      if (filter is null)
        throw new ArgumentNullException(nameof(filter));

      Description = filter.Description;
      IsReadOnly = filter.IsReadOnly;
    }


    public abstract bool Matches(IStorage storage);

    public abstract bool Equals(IStorageFilter other);
  }
}
