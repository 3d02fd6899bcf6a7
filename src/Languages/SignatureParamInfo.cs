/*
 * Names one parameter of a signature and carries an optional description. The constructor turns a
 * missing description into an empty string. Two instances are equal when both name and description
 * match, and the hash uses the name alone.
 */
using System;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public readonly struct SignatureParamInfo
{
  #region Fields

  public string Name { get; }

  public string Description { get; }

  #endregion


  #region Construction

  public SignatureParamInfo(string name, string? description = null)
  {
    // Empty names are rejected as well as null ones, both with ArgumentNullException.
    if (string.IsNullOrEmpty(name))
    {
      throw new ArgumentNullException(nameof(name));
    }

    Name = name;
    Description = description ?? string.Empty;
  }

  #endregion


  #region Operators

  public static bool operator ==(SignatureParamInfo l, SignatureParamInfo r)
    => l.Equals(r);

  public static bool operator !=(SignatureParamInfo l, SignatureParamInfo r)
    => !l.Equals(r);

  #endregion


  #region Methods

  public bool Equals(SignatureParamInfo other)
  {
    return Name == other.Name
      && Description == other.Description;
  }

  public override bool Equals(object? obj)
  {
    if (obj is SignatureParamInfo other)
    {
      return Equals(other);
    }

    return false;
  }

  public override int GetHashCode()
    => Name.GetHashCode();

  #endregion

}
