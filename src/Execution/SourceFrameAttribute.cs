using System;

namespace Rhino.Runtime.Code.Execution
{
  /// <summary>
  /// Associate sources with a frame name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
  public sealed class SourceFrameAttribute : Attribute
  {
    public string Name { get; }

    public SourceFrameAttribute(string name)
    {
      Name = name;
    }
  }
}
