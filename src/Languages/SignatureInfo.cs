/*
 * Describes one call signature for the editor: a required label, a description, the parameters,
 * and the index of the active parameter. Construction rejects an empty label and a null
 * description or parameter list. Equality compares label, description and parameters in order but
 * ignores ParameterIndex, and the hash uses only the label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public readonly struct SignatureInfo : IEquatable<SignatureInfo>
{
  #region Fields

  /// <summary>
  /// Signature label, e.g. a declaration with full declaration: "foo(x: int, y: string): string".
  /// </summary>
  public string Text { get; }

  /// <summary>
  /// Signature documentation.
  /// </summary>
  public string Description { get; }

  /// <summary>
  /// Gets the parameters of this signature or an empty array
  /// if this signature has no parameters.
  /// </summary>
  public SignatureParamInfo[] Parameters { get; }

  /// <summary>
  /// Gets the index of the selected parameter.
  /// </summary>
  public int ParameterIndex { get; }

  #endregion


  #region Construction

  public SignatureInfo(string text, string description)
  {
    // Null and empty labels are both rejected, and both are reported as ArgumentNullException.
    if (string.IsNullOrEmpty(text))
    {
      throw new ArgumentNullException(nameof(text));
    }

    if (description is null)
    {
      throw new ArgumentNullException(nameof(description));
    }

    Text = text;
    Description = description;
    // Defaults to an empty array, so instances built through this constructor never hold null
    // Parameters and Equals can call SequenceEqual directly.
    Parameters = Array.Empty<SignatureParamInfo>();
    ParameterIndex = 0;
  }

  public SignatureInfo(string text, string description, IEnumerable<SignatureParamInfo> parameters, int activeParamIndex)
    : this(text, description)
  {
    if (parameters is null)
    {
      throw new ArgumentNullException(nameof(parameters));
    }

    // ToArray takes a snapshot, so later changes to the caller's sequence do not reach this
    // signature. activeParamIndex is stored without a range check.
    Parameters = parameters.ToArray();
    ParameterIndex = activeParamIndex;
  }

  #endregion


  #region Operators

  public static bool operator ==(SignatureInfo l, SignatureInfo r)
    => l.Equals(r);

  public static bool operator !=(SignatureInfo l, SignatureInfo r)
    => !l.Equals(r);

  #endregion


  #region Methods

  public bool Equals(SignatureInfo other)
  {
    // Two signatures that differ only in the active parameter compare equal here.
    return Text == other.Text
      && Description == other.Description
      && Parameters.SequenceEqual(other.Parameters);
  }

  public override bool Equals(object? obj)
  {
    if (obj is SignatureInfo other)
    {
      return Equals(other);
    }

    return false;
  }

  public override int GetHashCode()
    => Text.GetHashCode();

  #endregion
}
