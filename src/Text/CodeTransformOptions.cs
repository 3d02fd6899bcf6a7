/*
 * Base options passed to transformers, with a shared Empty instance and equality operators that
 * route through Equals.
 */
using System;

namespace Rhino.Runtime.Code.Text
{
  public class CodeTransformOptions : IEquatable<CodeTransformOptions>
  {
    public CodeTransformOptions() { }

    public CodeTransformOptions(CodeTransformOptions options) { }

    public static CodeTransformOptions Empty { get; } = new CodeTransformOptions();

    public static bool operator !=(CodeTransformOptions left, CodeTransformOptions right) =>
        !(left == right);

    public static bool operator ==(CodeTransformOptions left, CodeTransformOptions right)
    {
      // Null equals only null; otherwise the left operand's Equals decides.
      return left is null ? right is null : left.Equals(right);
    }

    public bool Equals(CodeTransformOptions other)
    {
      if (other is null) return false;
      // Equality compares hash codes, so it depends on what GetHashCode returns, which here is the
      // default object hash.
      return GetHashCode() == other.GetHashCode();
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as CodeTransformOptions);
    }

    public override int GetHashCode() => base.GetHashCode();
  }
}
