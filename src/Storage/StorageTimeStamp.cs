/*
 * Point in time truncated to whole seconds, so values taken at slightly different instants within
 * one second compare equal. Now is taken in UTC. Comparison, equality, hashing and formatting all
 * delegate to the wrapped DateTime.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  // Timestamps with second resolution, no miliseconds.
  public struct StorageTimeStamp: IFormattable, IComparable, IComparable<StorageTimeStamp>, IEquatable<StorageTimeStamp>
  {
    /// <summary>
    /// Converted to UTC so that stamps do not depend on the local time zone.
    /// </summary>
    static public StorageTimeStamp Now => new StorageTimeStamp(DateTime.Now.ToUniversalTime());

    private readonly DateTime _timestamp;

    public StorageTimeStamp(DateTime timestamp)
    {
      // Removes the sub-second remainder. With 10,000,000 ticks per second, 25,000,000 ticks
      // becomes 20,000,000. The Kind of the input is kept.
      this._timestamp = new DateTime((timestamp.Ticks - (timestamp.Ticks % TimeSpan.TicksPerSecond)), timestamp.Kind);
    }

    public DateTime Date => _timestamp.Date;

    public int Year => _timestamp.Year;

    public int Month => _timestamp.Month;

    public int Day => _timestamp.Day;

    public int DayOfYear => _timestamp.DayOfYear;

    public DayOfWeek DayOfWeek => _timestamp.DayOfWeek;

    public TimeSpan TimeOfDay => _timestamp.TimeOfDay;

    public int Hour => _timestamp.Hour;

    public int Minute => _timestamp.Minute;

    public string ToString(string format, IFormatProvider formatProvider)
    {
      return _timestamp.ToString(format, formatProvider);
    }

    public static bool operator ==(StorageTimeStamp l, StorageTimeStamp r) => l.Equals(r);

    public static bool operator !=(StorageTimeStamp l, StorageTimeStamp r) => !l.Equals(r);

    public int CompareTo(StorageTimeStamp other) => _timestamp.CompareTo(other._timestamp);

    /// <summary>
    /// An argument that is not a timestamp is passed to the wrapped DateTime's own comparison, so a
    /// plain DateTime can be compared as well.
    /// </summary>
    public int CompareTo(object obj) => obj is StorageTimeStamp other ? CompareTo(other) : _timestamp.CompareTo(obj);

    public bool Equals(StorageTimeStamp other) => _timestamp.Equals(other._timestamp);

    public override bool Equals(object obj) => obj is StorageTimeStamp other ? Equals(other) : _timestamp.Equals(obj);

    public override int GetHashCode() => _timestamp.GetHashCode();

    public override string ToString() => _timestamp.ToString();
  }
}
