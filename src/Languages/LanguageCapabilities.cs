/*
 * Immutable value that records what a language can do: whether it executes, whether it traces, and
 * which editor kind edits it. Instances are combined with | (or +) to union the flags and with &
 * to intersect them. EditableWith copies the flags under a new editor kind, and the static presets
 * are built from Execution, Tracing and None this way. Equality compares the combined hash of the
 * three properties.
 */
using System;
using Rhino.Runtime.Code.Editing;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class LanguageCapabilities : IEquatable<LanguageCapabilities>
  {
    public bool CanExecute { get; private set; }
    public bool CanTrace { get; private set; }
    public EditorKind EditorKind { get; private set; }

    private LanguageCapabilities() { }

    /// <summary>
    /// Sets both flags to the same value; EditorKind keeps its default.
    /// </summary>
    private LanguageCapabilities(bool state)
    {
      CanExecute = state;
      CanTrace = state;
    }

    public LanguageCapabilities EditableWith(EditorKind editorKind)
    {
      return new LanguageCapabilities
      {
        CanExecute = this.CanExecute,
        CanTrace = this.CanTrace,
        EditorKind = editorKind
      };
    }

    public static bool operator ==(LanguageCapabilities l, LanguageCapabilities r) => l is null ? r is null : l.Equals(r);
    public static bool operator !=(LanguageCapabilities l, LanguageCapabilities r) => !(l == r);

    /// <summary>
    /// + is a synonym for |.
    /// </summary>
    public static LanguageCapabilities operator +(LanguageCapabilities l, LanguageCapabilities r) => l | r;

    public static LanguageCapabilities operator &(LanguageCapabilities l, LanguageCapabilities r)
    {
      return new LanguageCapabilities
      {
        CanExecute = r.CanExecute && l.CanExecute,
        CanTrace = r.CanTrace && l.CanTrace,
        EditorKind = r.EditorKind == l.EditorKind ? r.EditorKind : l.EditorKind
      };
    }

    /// <summary>
    /// Flags are ORed and the larger EditorKind by enum order wins; for example, Execution |
    /// Tracing gives both flags true and keeps the default editor kind they share.
    /// </summary>
    public static LanguageCapabilities operator |(LanguageCapabilities l, LanguageCapabilities r)
    {
      return new LanguageCapabilities
      {
        CanExecute = r.CanExecute || l.CanExecute,
        CanTrace = r.CanTrace || l.CanTrace,
        EditorKind = r.EditorKind > l.EditorKind ? r.EditorKind : l.EditorKind
      };
    }

    public bool Equals(LanguageCapabilities other)
    {
      if (other is null)
        return false;
      return GetHashCode() == other.GetHashCode();
    }
    public override bool Equals(object obj) => Equals(obj as LanguageCapabilities);
    public override int GetHashCode()
    {
      unchecked
      {
        int hash = 17;
        hash = hash * 23 + CanExecute.GetHashCode();
        hash = hash * 23 + CanTrace.GetHashCode();
        hash = hash * 23 + EditorKind.GetHashCode();
        return hash;
      }
    }

    public static LanguageCapabilities Execution { get; } = new LanguageCapabilities { CanExecute = true };
    public static LanguageCapabilities Tracing { get; } = new LanguageCapabilities { CanTrace = true };
    public static LanguageCapabilities None { get; } = new LanguageCapabilities(false);
    public static LanguageCapabilities ExecutableTracableText { get; } = (Execution | Tracing).EditableWith(EditorKind.Text);

    public static LanguageCapabilities ExecutableText { get; } = (Execution).EditableWith(EditorKind.Text);
    /// <summary>
    /// None has both flags false, so this preset is text editing with neither execution nor
    /// tracing.
    /// </summary>
    public static LanguageCapabilities NonExecutableText { get; } = (None).EditableWith(EditorKind.Text);
  }
}
