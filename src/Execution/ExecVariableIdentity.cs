using System;

namespace Rhino.Runtime.Code.Execution
{
  public sealed class ExecVariableIdentity : IEquatable<ExecVariableIdentity>
  {
    /// <summary>
    /// The unique id of the variable.
    /// </summary>
    public string Identifier { get; } = string.Empty;

    /// <summary>
    /// The type of the variable.
    /// </summary>
    public string TypeIdentifier { get; } = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExecVariableIdentity"/> class.
    /// </summary>
    /// <param name="id">Identifier of the variable.</param>
    /// <param name="typeId">Type identifier of the variable.</param>
    public ExecVariableIdentity(string id, string typeId)
    {
      if (string.IsNullOrEmpty(id))
        throw new ArgumentNullException(nameof(id));
      if (string.IsNullOrEmpty(typeId))
        throw new ArgumentNullException(nameof(typeId));

      Identifier = id;
      TypeIdentifier = typeId;
    }

    public static bool operator !=(ExecVariableIdentity left, ExecVariableIdentity right)
      => !(left == right);

    public static bool operator ==(ExecVariableIdentity left, ExecVariableIdentity right)
    {
      if ((object)left == null)
        return (object)right == null;

      return left.Equals(right);
    }

    public bool Equals(ExecVariableIdentity other)
    {
      if ((object)other == null)
        return false;

      return Identifier == other.Identifier
        && TypeIdentifier == other.TypeIdentifier;
    }

    public override bool Equals(object obj)
      => Equals(obj as ExecVariableIdentity);

    public override int GetHashCode()
      => Identifier.GetHashCode();
  }
}
