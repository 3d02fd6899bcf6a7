/*
 * Records which editor services a language supports (diagnostics, formatting, hover and
 * completion) as four flags fixed at construction. Each ready-made instance enables one service,
 * and None enables none. Callers build combinations with | or + for union and & for intersection,
 * and each operator returns a new instance. Equality compares hash codes derived from the four
 * flags.
 */
using System;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public sealed class SupportCapabilities : IEquatable<SupportCapabilities>
{
  #region Statics

  public static SupportCapabilities Diagnostics { get; } = new() { CanDiagnose = true };

  public static SupportCapabilities Formatting { get; } = new() { CanFormat = true };

  public static SupportCapabilities Hover { get; } = new() { CanHover = true };

  public static SupportCapabilities Completion { get; } = new() { CanComplete = true };

  /// <summary>
  /// Uses the bool constructor to set all four flags to false; the parameterless constructor used
  /// by the other statics also leaves unset flags false.
  /// </summary>
  public static SupportCapabilities None { get; } = new(false);

  #endregion


  #region Fields

  public bool CanDiagnose { get; private set; }

  public bool CanFormat { get; private set; }

  public bool CanHover { get; private set; }

  public bool CanComplete { get; private set; }

  #endregion


  #region Construction

  private SupportCapabilities()
  {
  }

  private SupportCapabilities(bool state)
  {
    CanDiagnose = state;
    CanFormat = state;
    CanHover = state;
    CanComplete = state;
  }

  #endregion


  #region Operators

  /// <summary>
  /// Two null sides are equal, and a null side never equals a set one.
  /// </summary>
  public static bool operator ==(SupportCapabilities l, SupportCapabilities r)
    => l is null ? r is null : l.Equals(r);

  public static bool operator !=(SupportCapabilities l, SupportCapabilities r)
    => !(l == r);

  /// <summary>
  /// Example: Hover + Completion gives CanHover and CanComplete true, with the other two flags
  /// false.
  /// </summary>
  public static SupportCapabilities operator +(SupportCapabilities l, SupportCapabilities r)
    => l | r;

  /// <summary>
  /// A flag survives only when both sides have it; for example, (Hover | Completion) &amp; Hover
  /// leaves only CanHover set.
  /// </summary>
  public static SupportCapabilities operator &(SupportCapabilities l, SupportCapabilities r)
  {
    return new SupportCapabilities
    {
      CanDiagnose = r.CanDiagnose && l.CanDiagnose,
      CanFormat = r.CanFormat && l.CanFormat,
      CanHover = r.CanHover && l.CanHover,
      CanComplete = r.CanComplete && l.CanComplete
    };
  }

  public static SupportCapabilities operator |(SupportCapabilities l, SupportCapabilities r)
  {
    return new SupportCapabilities
    {
      CanDiagnose = r.CanDiagnose || l.CanDiagnose,
      CanFormat = r.CanFormat || l.CanFormat,
      CanHover = r.CanHover || l.CanHover,
      CanComplete = r.CanComplete || l.CanComplete
    };
  }

  #endregion


  #region Members

  public bool Equals(SupportCapabilities other)
  {
    if (other is null)
    {
      return false;
    }

    return GetHashCode() == other.GetHashCode();
  }

  public override bool Equals(object? obj)
  {
    return Equals(obj as SupportCapabilities);
  }

  /// <summary>
  /// Folds the flags in order as hash*23 plus each bool's hash, which is 1 or 0. With 17 as the
  /// seed, the sixteen flag combinations give sixteen distinct values. For example, None gives
  /// 17*23^4 = 4757297. The unchecked block lets the arithmetic wrap rather than throw.
  /// </summary>
  public override int GetHashCode()
  {
    unchecked
    {
      int hash = 17;

      hash = hash * 23 + CanDiagnose.GetHashCode();
      hash = hash * 23 + CanFormat.GetHashCode();
      hash = hash * 23 + CanHover.GetHashCode();
      hash = hash * 23 + CanComplete.GetHashCode();

      return hash;
    }
  }

  #endregion
}
