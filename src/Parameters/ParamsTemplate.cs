/*
 * Value type for a parameter set, exposing a Parameters dictionary; == and != delegate to Equals,
 * and Equals(object) sends any IParamsTemplate operand to Equals(IParamsTemplate) and a null to
 * false.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Parameters
{
  public struct ParamsTemplate : IParamsTemplate, IEquatable<IParamsTemplate>, IEquatable<ParamsTemplate>
  {
    public Dictionary<string, object> Parameters { get; }

    public static bool operator ==(ParamsTemplate left, ParamsTemplate right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(ParamsTemplate left, ParamsTemplate right)
    {
      return !left.Equals(right);
    }

    public bool Equals(IParamsTemplate other)
    {
      if (other is null) return false;
      return GetHashCode() == other.GetHashCode();
    }

    public bool Equals(ParamsTemplate other)
    {
      return Equals((IParamsTemplate)this);
    }

    public override bool Equals(object obj)
    {
      if (obj is null) return false;
      if (obj is IParamsTemplate template)
        return Equals(template);
      // Other objects fall back to ValueType equality, which is false for a different type.
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      return 0;
    }
  }
}
