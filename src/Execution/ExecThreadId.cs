/*
 * Identifies a script thread by an integer id plus a display name, defaulting to "Thread" and to
 * -1 for Empty. Equality and hashing use only the integer id, so renaming a thread keeps it equal.
 * The subclass adds a long NativeThreadId that takes part in equality when both sides carry one
 * but does not take part in its hash.
 */
using System;
using System.Threading;

namespace Rhino.Runtime.Code.Execution
{
  public class ExecThreadId : IEquatable<ExecThreadId>
  {
    public string Name { get; protected set; } = "Thread";
    public int Id { get; protected set; } = -1;

    public static ExecThreadId Empty { get; } = new ExecThreadId();

    private ExecThreadId()
    {
    }

    public ExecThreadId(int id)
    {
      Id = id;
    }

    public ExecThreadId(int id, string name)
    {
      if (name is null)
        throw new ArgumentNullException("name");
      Id = id;
      Name = name;
    }

    /// <summary>
    /// Uses the thread's managed id; the name stays the default.
    /// </summary>
    public ExecThreadId(Thread thread)
    {
      Id = thread.ManagedThreadId;
    }

    public ExecThreadId(Thread thread, string name)
    {
      if (name is null)
        throw new ArgumentNullException("name");
      Id = thread.ManagedThreadId;
      Name = name;
    }

    public ExecThreadId(ExecThreadId threadId)
    {
      Id = threadId.Id;
      Name = threadId.Name;
    }

    /// <summary>
    /// Copies only the integer id and replaces the name, so the result still equals the source id.
    /// </summary>
    public ExecThreadId(ExecThreadId threadId, string name)
    {
      if (name is null)
        throw new ArgumentNullException("name");
      Id = threadId.Id;
      Name = name;
    }

    public static bool operator !=(ExecThreadId left, ExecThreadId right)
    {
      return !(left == right);
    }

    public static bool operator ==(ExecThreadId left, ExecThreadId right)
    {
      if ((object)left is null)
      {
        return (object)right is null;
      }
      return left.Equals(right);
    }

    /// <summary>
    /// Virtual so the subclass can add its own id to the comparison; names are ignored, so ids (3,
    /// "A") and (3, "B") are equal.
    /// </summary>
    public virtual bool Equals(ExecThreadId other)
    {
      if ((object)other is null)
        return false;

      return Id.Equals(other.Id);
    }

    public override bool Equals(object obj) => Equals(obj as ExecThreadId);

    public override int GetHashCode() => Id.GetHashCode();
  }

  public sealed class ExecThreadIdNative : ExecThreadId, IEquatable<ExecThreadIdNative>
  {
    public long NativeThreadId { get; }

    public ExecThreadIdNative(long nid, int id) : base(id)
    {
      NativeThreadId = nid;
    }

    public ExecThreadIdNative(long nid, int id, string name) : base(id, name)
    {
      NativeThreadId = nid;
    }

    public ExecThreadIdNative(long nid, Thread thread) : base(thread)
    {
      NativeThreadId = nid;
    }

    public ExecThreadIdNative(long nid, Thread thread, string name) : base(thread, name)
    {
      NativeThreadId = nid;
    }

    public ExecThreadIdNative(long nid, ExecThreadId threadId) : base(threadId)
    {
      NativeThreadId = nid;
    }

    public ExecThreadIdNative(long nid, ExecThreadId threadId, string name) : base(threadId, name)
    {
      NativeThreadId = nid;
    }

    public ExecThreadIdNative(ExecThreadIdNative threadId) : base(threadId)
    {
      NativeThreadId = threadId.NativeThreadId;
    }

    public ExecThreadIdNative(ExecThreadIdNative threadId, string name) : base(threadId, name)
    {
      NativeThreadId = threadId.NativeThreadId;
    }

    public bool Equals(ExecThreadIdNative other)
    {
      if ((object)other is null)
        return false;

      return base.Equals(other) && NativeThreadId == other.NativeThreadId;
    }

    /// <summary>
    /// Against another ExecThreadIdNative both ids must match; against a plain ExecThreadId only
    /// the integer id is checked.
    /// </summary>
    public override bool Equals(ExecThreadId other)
    {
      if (other is ExecThreadIdNative t)
        return Equals(t);
      return base.Equals(other);
    }

    /// <summary>
    /// Hashes by the integer id, as the base class does, so ids that compare equal hash alike.
    /// </summary>
    public override int GetHashCode() => base.GetHashCode();
  }
}
