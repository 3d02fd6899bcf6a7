/*
 * Identifies an environment by its Id string alone; equality is ordinal and case-sensitive, and
 * the hash comes from the same Id, so equal values always hash alike.
 */
using System;

namespace Rhino.Runtime.Code.Environments
{
  public struct EnvironTemplate : IEnvironTemplate, IEquatable<IEnvironTemplate>
  {
    public string Id { get; set; }

    public static bool operator ==(EnvironTemplate left, EnvironTemplate right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(EnvironTemplate left, EnvironTemplate right)
    {
      return !left.Equals(right);
    }

    public bool Equals(IEnvironTemplate other)
    {
      if (other is null) return false;
      // Two null Ids compare equal, and both hash to 0 below.
      return string.Equals(Id, other.Id, StringComparison.Ordinal);
    }

    public override bool Equals(object obj)
    {
      if (obj is null) return false;
      if (obj is IEnvironTemplate template)
        return Equals(template);
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      return Id?.GetHashCode() ?? 0;
    }
  }
}
