/*
 * Carries the editor's SynchronizationContext with a language-support request, so services can
 * post work back to the editor's thread. Empty holds no context, while the public constructor
 * requires one. Equality compares hash codes taken from the context.
 */
using System;
using System.Threading;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public sealed class SupportRequest : IEquatable<SupportRequest>
{
  #region Static Fields

  public static SupportRequest Empty { get; } = new();

  #endregion


  #region Fields

  public SynchronizationContext? EditorContext { get; }

  #endregion


  #region Construction

  private SupportRequest()
  {
  }

  public SupportRequest
  (
    SynchronizationContext editorContext
  )
  {
    if (editorContext is null)
    {
      throw new ArgumentNullException(nameof(editorContext));
    }

    EditorContext = editorContext;
  }

  #endregion


  #region Operators

  public static bool operator ==(SupportRequest left, SupportRequest right)
    => left.Equals(right);

  public static bool operator !=(SupportRequest left, SupportRequest right)
    => !left.Equals(right);

  #endregion


  #region Methods

  public bool Equals(SupportRequest other)
  {
    if (other is null)
    {
      return false;
    }

    return GetHashCode() == other.GetHashCode();
  }

  public override bool Equals(object? obj)
  {
    return Equals(obj as SupportRequest);
  }

  /// <summary>
  /// A missing context hashes to 0, so every request without a context, such as Empty, compares
  /// equal to every other request without a context.
  /// </summary>
  public override int GetHashCode()
  {
    return EditorContext?.GetHashCode() ?? 0;
  }

  #endregion
}
