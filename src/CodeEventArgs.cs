/*
 * Event argument types: one carries a Code instance, one carries a Guid id, and a generic one
 * carries the value a property held before it was set.
 */
using System;
namespace Rhino.Runtime.Code
{
  public class CodeEventArgs : EventArgs
  {
    public Code Code { get; }
    public CodeEventArgs(Code code)
    {
      Code = code;
    }
  }

  public class CodeIdEventArgs : EventArgs
  {
    public Guid Id { get; }
    public CodeIdEventArgs(Guid id)
    {
      Id = id;
    }
  }

  public class PropertySetEventArgs<TProperty> : EventArgs
  {
    public TProperty Previous { get; }
    public PropertySetEventArgs(TProperty prev) {
      Previous = prev;
    }
  }
}
