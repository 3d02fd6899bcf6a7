/*
 * Identifies an execution context by a Guid, a display name and a UTC creation time. It also
 * serves as a factory for thread and frame identifiers, which subclasses may override. Equality,
 * hashing and ordering use only the Guid. Empty, NoRuns and Unknown all share Guid.Empty, so they
 * equal one another despite different names.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Rhino.Runtime.Code.Execution
{
  public class ContextIdentity : IComparable<ContextIdentity>, IEquatable<ContextIdentity>
  {
    public static ContextIdentity Empty { get; } = new(Guid.Empty, string.Empty);
    public static ContextIdentity NoRuns { get; } = new(Guid.Empty, "No Runs");
    public static ContextIdentity Unknown { get; } = new(Guid.Empty, "<Unknown>");
    
    public Guid Id { get; protected set; }
    public string Name { get; protected set; } = string.Empty;
    /// <summary>
    /// Set once at construction in UTC; it plays no part in equality or ordering.
    /// </summary>
    public DateTime TimeStamp { get; protected set; } = DateTime.UtcNow;

    public ContextIdentity(string? name = null)
    {
      Id = Guid.NewGuid();
      Name = name ?? string.Empty;
    }

    /// <summary>
    /// Chains to the public constructor, which generates a new Guid and sets the name and
    /// timestamp, then overwrites the Guid with the given one.
    /// </summary>
    protected ContextIdentity(Guid id, string name) : this(name)
    {
      Id = id;
    }

    public virtual ExecThreadId GetThreadId()
    {
      return new ExecThreadId(Thread.CurrentThread);
    }

    public virtual ExecThreadId GetThreadId(int threadId)
    {
      return new ExecThreadId(threadId);
    }

    public virtual ExecThreadId GetThreadId(Thread thread)
    {
      return new ExecThreadId(thread);
    }

    /// <summary>
    /// Pairs the given native id with the calling thread, not with a thread chosen by the caller.
    /// </summary>
    public virtual ExecThreadIdNative GetThreadIdNative(long nativeThreadId)
    {
      return new ExecThreadIdNative(nativeThreadId, Thread.CurrentThread);
    }

    public virtual ExecThreadIdNative GetThreadIdNative(
      long nativeThreadId,
      int managedThreadId)
    {
      return new ExecThreadIdNative(nativeThreadId, managedThreadId);
    }

    public virtual ExecThreadIdNative GetThreadIdNative(
      long nativeThreadId,
      Thread thread)
    {
      return new ExecThreadIdNative(nativeThreadId, thread);
    }

    public virtual ExecFrameId GetFrameId(string name)
    {
      return new ExecFrameId(name);
    }

    public virtual ExecFrameId GetFrameId(StackFrame stackFrame)
    {
      return new ExecFrameId(stackFrame);
    }

    public static bool operator !=(ContextIdentity? left, ContextIdentity? right)
    {
      return !(left == right);
    }

    public static bool operator ==(ContextIdentity? left, ContextIdentity? right)
    {
      // Two nulls are equal; a null and a non-null identity are not.
      if (left is null) return right is null;
      return left.Equals(right);
    }

    public virtual int CompareTo(ContextIdentity? other)
    {
      // Any identity sorts after null; otherwise the order follows Guid comparison.
      if (other is null) return 1;
      return Id.CompareTo(other.Id);
    }

    public virtual bool Equals(ContextIdentity? other)
    {
      if (other is null) return false;
      return Id.Equals(other.Id);
    }

    public override bool Equals(object? obj)
    {
      return Equals(obj as ContextIdentity);
    }

    public override int GetHashCode()
    {
      return Id.GetHashCode();
    }

    public override string ToString()
    {
      // For example, name "Run" gives "Run (" followed by the Guid and ")".
      return $"{Name} ({Id})";
    }
  }
}
