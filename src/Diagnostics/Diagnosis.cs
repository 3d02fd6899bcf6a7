/*
 * Holds the diagnostics in an array fixed at construction, removes duplicates when built from a
 * sequence, exposes the count and enumerates the items in stored order. ToString puts a line break
 * between items but none after the last. Empty is one shared instance with no items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Diagnostics
{
  /// <summary>
  /// A set of diagnostics.
  /// </summary>
  public class Diagnosis : IEnumerable<Diagnostic>
  {
    /// <summary>
    /// Gets an empty enumerable.
    /// </summary>
    public static Diagnosis Empty { get; } = new Diagnosis();

    /// <summary>
    /// Subclasses reach this array directly, and GetEnumerator is virtual so they can change what
    /// enumeration yields.
    /// </summary>
    protected readonly Diagnostic[] m_diagnostics;

    public int Length => m_diagnostics.Length;

    protected Diagnosis()
    {
      m_diagnostics = Array.Empty<Diagnostic>();
    }

    public Diagnosis(Diagnostic diagnostic)
    {
      m_diagnostics = new[] { diagnostic };
    }

    public Diagnosis(IEnumerable<Diagnostic> diagnostics)
    {
      // Distinct uses Diagnostic's Equals and GetHashCode. Items that match on id and message
      // ignoring case, and on severity and reference, collapse to the first one. The input is
      // enumerated once.
      m_diagnostics = diagnostics.Distinct().ToArray();
    }

    public override string ToString()
    {
      var builder = new StringBuilder();
      // Index of the last item. For three diagnostics, breaks follow items 0 and 1 only; an empty
      // set gives an empty string.
      int count = m_diagnostics.Length - 1;
      for (int i = 0; i < m_diagnostics.Length; i++)
      {
        var diagnostic = m_diagnostics[i];
        builder.Append(diagnostic.ToString());
        if (i != count)
        {
          builder.AppendLine();
        }
      }

      return builder.ToString();
    }

    #region enumerable

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public virtual IEnumerator<Diagnostic> GetEnumerator()
    {
      foreach (var item in m_diagnostics)
      {
        yield return item;
      }
    }

    #endregion
  }
}
