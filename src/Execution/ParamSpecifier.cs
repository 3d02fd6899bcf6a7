/*
 * Defines a named, typed parameter description with value equality, an abstract text specifier
 * whose fallback result is ParamSpecResult.NotSpecified, and the result that records which input
 * and output parameters were declared. The result reports itself specified when either inputs or
 * outputs were found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Execution
{

  public class ParamSpec : IEquatable<ParamSpec>
  {
    public string Name { get; protected set; } = string.Empty;

    public ParamType ValueType { get; protected set; } = ParamType.Any;

    public ParamSpec(string name)
    {
      // Empty as well as null names throw, so every ParamSpec has a non-empty Name; ValueType
      // stays ParamType.Any unless a typed constructor replaces it.
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));

      Name = name;
    }

    public ParamSpec(string name, Type type)
      : this(name) => ValueType = new ParamType(type);

    public ParamSpec(string name, ParamType type): this(name) => ValueType = type;


    #region Equality Operators

    public static bool operator !=(ParamSpec left, ParamSpec right) => !(left == right);

    public static bool operator ==(ParamSpec left, ParamSpec right)
    {
      if (left is null) return right is null;

      return left.Equals(right);
    }

    public bool Equals(ParamSpec other)
    {
      if (other is null) return false;

      // Names compare ordinally, so 'x' and 'X' are different parameters; types compare through
      // their own Equals.
      return string.Equals(Name, other.Name, StringComparison.Ordinal) && Equals(ValueType, other.ValueType);
    }

    public override bool Equals(object obj) => Equals(obj as ParamSpec);

    public override int GetHashCode()
    {
      unchecked
      {
        int hash = 17;
        // Combines the name and type hashes with the 17/23 scheme; unchecked lets overflow wrap
        // instead of throwing.
        hash = hash * 23 + Name.GetHashCode();
        hash = hash * 23 + ValueType.GetHashCode();
        return hash;
      }
    }

    #endregion Equality Operators
  }

  public abstract class ParamSpecifierByText: CodeSpecifierByText<ParamSpecResult>
  {
    protected ParamSpecifierByText() : base(ParamSpecResult.NotSpecified) { }

    protected ParamSpecifierByText(int maxLines) : base(ParamSpecResult.NotSpecified, maxLines) { }
  }

  public sealed class ParamSpecResult : CodeSpecifierResult
  {
    public static ParamSpecResult NotSpecified { get; } = new ParamSpecResult(false, false, Enumerable.Empty<ParamSpec>(), Enumerable.Empty<ParamSpec>());

    public bool IsSpecifyingInputs { get; }
    public bool IsSpecifyingOutputs { get; }

    public ParamSpec[] InputSpecs { get; }
    public ParamSpec[] OutputSpecs { get; }

    public ParamSpecResult(bool foundInputs, bool foundOutputs, IEnumerable<ParamSpec> inputSpecs, IEnumerable<ParamSpec> outputSpecs)
      : base(foundInputs || foundOutputs)
    {
      IsSpecifyingInputs = foundInputs;
      IsSpecifyingOutputs = foundOutputs;
      // Both sequences are copied to arrays here, so null sequences throw and the result does not
      // change if the sources change later.
      InputSpecs = inputSpecs.ToArray();
      OutputSpecs = outputSpecs.ToArray();
    }
  }
}
