/*
 * Snapshot of a stored item at one moment: its address, its loaded data and the event that
 * produced it, stamped with the current time at construction. Init gives the starting state, with
 * empty data and the Init event.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  public class StorageState: IEquatable<StorageState>
  {
    static public StorageState Init(Uri uri) => new StorageState(uri, StorageData.Empty, StorageEvent.Init);

    public Uri Uri { get; }

    public StorageTimeStamp TimeStamp { get; }

    public StorageEvent Event { get; }

    public StorageData Data { get; }

    public StorageState(Uri uri, StorageData data, StorageEvent stateEvent)
    {
      if (uri == null)
        throw new ArgumentNullException("uri");

      if (data == null)
        throw new ArgumentNullException("data");

      this.TimeStamp = StorageTimeStamp.Now;
      this.Uri = uri;
      this.Event = stateEvent;
      this.Data = data;
    }

    public static bool operator !=(StorageState left, StorageState right)
    {
      return !(left == right);
    }

    /// <summary>
    /// Two nulls are equal, and a null left side never equals a non-null right side.
    /// </summary>
    public static bool operator ==(StorageState left, StorageState right)
    {
      if (left is null)
        return right is null;
      return left.Equals(right);
    }

    /// <summary>
    /// Compares timestamp, event and data signature, but not Uri. Two states built within the same
    /// second with identical data and event are equal, because timestamps drop sub-second parts.
    /// </summary>
    public bool Equals(StorageState other)
    {
      if (other is null)
        return false;

      return TimeStamp == other.TimeStamp &&
             Event == other.Event &&
             Data.Equals(other.Data);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as StorageState);
    }

    /// <summary>
    /// The hash is taken from the event only, so it stays consistent with Equals.
    /// </summary>
    public override int GetHashCode() => Event.GetHashCode();

    public override string ToString() => TimeStamp.ToString();
  }
}
