/*
 * Names a call frame by a string, and ids are equal exactly when their names are equal. The
 * reflection-based constructors take the name from a SourceFrameAttribute on the member when one
 * is present, and otherwise from a shortened representation of the constructor or method.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Rhino.Runtime.Code.Execution
{
  public class ExecFrameId : IEquatable<ExecFrameId>
  {
    public string Name { get; protected set; } = string.Empty;

    public static ExecFrameId Empty { get; } = new ExecFrameId();

    private ExecFrameId()
    {
    }

    /// <summary>
    /// Rejects null because Equals and GetHashCode call methods on Name.
    /// </summary>
    public ExecFrameId(string name)
    {
      if (name is null)
        throw new ArgumentNullException("name");

      Name = name;
    }

    /// <summary>
    /// GetMethod returns a MethodBase, so this resolves to the MethodBase overload.
    /// </summary>
    public ExecFrameId(StackFrame stackFrame) : this(stackFrame.GetMethod())
    {
    }

    /// <summary>
    /// An attribute name wins over the generated representation, so two members that share one
    /// SourceFrameAttribute name produce equal ids.
    /// </summary>
    public ExecFrameId(ConstructorInfo ctorInfo)
    {
      var attrib = ctorInfo.GetCustomAttribute<SourceFrameAttribute>();
      if (attrib is not null)
      {
        Name = attrib.Name;
        return;
      }

      Name = ctorInfo.GetCtorRepr(full: false);
    }

    public ExecFrameId(MethodInfo methodInfo)
    {
      var attrib = methodInfo.GetCustomAttribute<SourceFrameAttribute>();
      if (attrib is not null)
      {
        Name = attrib.Name;
        return;
      }

      Name = methodInfo.GetMethodRepr(full: false);
    }

    public ExecFrameId(MethodBase methodBase)
    {
      var attrib = methodBase.GetCustomAttribute<SourceFrameAttribute>();
      if (attrib is not null)
      {
        Name = attrib.Name;
        return;
      }

      Name = methodBase.GetMethodRepr(full: false);
    }

    public ExecFrameId(ExecFrameId threadId)
    {
      Name = threadId.Name;
    }

    public static bool operator !=(ExecFrameId left, ExecFrameId right)
    {
      return !(left == right);
    }

    public static bool operator ==(ExecFrameId left, ExecFrameId right)
    {
      if ((object)left is null)
      {
        return (object)right is null;
      }
      return left.Equals(right);
    }

    public bool Equals(ExecFrameId other)
    {
      if ((object)other is null)
        return false;

      // Ordinal, case-sensitive comparison of the names; where the id came from plays no part.
      return Name.Equals(other.Name);
    }

    public override bool Equals(object obj) => Equals(obj as ExecFrameId);

    public override int GetHashCode() => Name.GetHashCode();
  }
}
