/*
 * Represents one error, warning, info or hint with an optional id and an optional code reference,
 * built directly or from a Roslyn diagnostic. Matches tests the severity against DiagnoseOptions,
 * where an unset flag counts as included. Equality compares id and message ignoring case, together
 * with severity and reference, while the hash uses the id alone. ToString and Write both add the
 * id only when it is not blank and the reference only when one is present.
 */
using System;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Diagnostics
{
  /// <summary>
  /// Represents an error or warning.
  /// </summary>
  public class Diagnostic : IEquatable<Diagnostic>, ISerializable
  {
    /// <summary>
    /// Gets the id of the diagnostic.
    /// </summary>
    public string Id { get; protected set; }

    /// <summary>
    /// Gets whether diagnostic has an id.
    /// </summary>
    public bool HasId => !string.IsNullOrWhiteSpace(Id);

    /// <summary>
    /// Gets the diagnostic level.
    /// </summary>
    public DiagnosticSeverity Severity { get; protected set; }

    /// <summary>
    /// Gets the message being displayed.
    /// </summary>
    public string Message { get; protected set; }

    /// <summary>
    /// Gets the reference of this diagnostic.
    /// </summary>
    public CodeReference Reference { get; protected set; }

    /// <summary>
    /// Gets whether this diagnostic has a filepath reference.
    /// </summary>
    public bool HasReference => Reference != null;

    /// <summary>
    /// Required for deserializing reconstruction.
    /// </summary>
    [DataConstructor]
    protected Diagnostic() { }

    /// <summary>
    /// Values are stored without checks. The overload taking only severity and message passes an
    /// empty id, which HasId reports as absent.
    /// </summary>
    public Diagnostic(string id, DiagnosticSeverity severity, string message)
    {
      Id = id;
      Severity = severity;
      Message = message;
    }

    public Diagnostic(string id, DiagnosticSeverity severity, string message, CodeReference reference) : this(id, severity, message)
    {
      Reference = reference;
    }

    public Diagnostic(DiagnosticSeverity severity, string message) : this(string.Empty, severity, message) { }

    public Diagnostic(Microsoft.CodeAnalysis.Diagnostic diagnostic)
    {
      Id = diagnostic.Id;
      // Roslyn's Hidden level is folded into Warning and nothing maps to Hint, so diagnostics
      // built here are only Info, Warning or Error.
      switch (diagnostic.Severity)
      {
        case Microsoft.CodeAnalysis.DiagnosticSeverity.Info:
          Severity = DiagnosticSeverity.Info;
          break;

        case Microsoft.CodeAnalysis.DiagnosticSeverity.Hidden:
        case Microsoft.CodeAnalysis.DiagnosticSeverity.Warning:
          Severity = DiagnosticSeverity.Warning;
          break;

        case Microsoft.CodeAnalysis.DiagnosticSeverity.Error:
          Severity = DiagnosticSeverity.Error;
          break;
      }

      Message = diagnostic.GetMessage();
      // Built from the whole Roslyn diagnostic; CodeReference derives the location from it.
      Reference = new CodeReference(diagnostic);
    }

    /// <summary>
    /// Each nullable flag in options governs its own severity, and null means include. For example,
    /// with Warnings set to false a warning returns false, while an error with Errors left null
    /// returns true.
    /// </summary>
    public bool Matches(DiagnoseOptions options)
    {
      switch (Severity)
      {
        case DiagnosticSeverity.Error:
          return options.Errors ?? true;
        case DiagnosticSeverity.Warning:
          return options.Warnings ?? true;
        case DiagnosticSeverity.Info:
          return options.Infos ?? true;
        case DiagnosticSeverity.Hint:
          return options.Hints ?? true;
        default:
          return true;
      }
    }

    #region equatable

    public static bool operator ==(Diagnostic left, Diagnostic right)
    {
      if (left is null) { return right is null; }
      return left.Equals(right);
    }

    public static bool operator !=(Diagnostic left, Diagnostic right) => !(left == right);

    public bool Equals(Diagnostic other)
    {
      if (other is null) { return false; }

      // Ids and messages compare ordinally ignoring case. References go through the static
      // object.Equals, so two null references count as equal.
      return string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase) &&
             Severity.Equals(other.Severity) &&
             Message.Equals(other.Message, StringComparison.OrdinalIgnoreCase) && 
             Equals(Reference, other.Reference);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as Diagnostic);
    }

    public override int GetHashCode()
    {
      // Only the id is hashed.
      return StringComparer.OrdinalIgnoreCase.GetHashCode(Id ?? string.Empty);
    }

    #endregion

    /// <summary>
    /// Convert to string.
    /// </summary>
    public override string ToString()
    {
      // For message "Name not found", severity Error and id "CS0103" with no reference, the result
      // is "Name not found (Error CS0103)". A reference, when present, follows after a space in
      // its own ToString form.
      var builder = new System.Text.StringBuilder();
      builder.Append(Message);
      if (HasId)
      {
        builder.Append(" (");
        builder.Append(Severity);
        builder.Append(' ');
        builder.Append(Id);
        builder.Append(')');
      }
      if (HasReference)
      {
        builder.Append(' ');
        builder.Append(Reference);
      }

      return builder.ToString();
    }

    #region serialization

    /// <summary>
    /// Id and reference are optional because Write omits them when blank or null. Severity and
    /// message are read unconditionally.
    /// </summary>
    public virtual void Read(IReader reader)
    {
      if (reader.TryReadString("id", out var id))
      {
        Id = id;
      }

      Severity = reader.ReadEnum<DiagnosticSeverity>("severity");
      Message = reader.ReadString("message");
      if (reader.TryRead("reference", out CodeReference reference))
      {
        Reference = reference;
      }
    }

    public virtual void Write(IWriter writer)
    {
      // A blank id is skipped, so it reads back unset rather than as the original whitespace.
      if (HasId)
      {
        writer.WriteString("id", Id);
      }
      writer.WriteEnum("severity", Severity);
      writer.WriteString("message", Message);
      if (HasReference)
      {
        writer.Write("reference", Reference);
      }
    }

    #endregion
  }
}
