/*
 * Extension helpers over ICode turn any ICode into a Code, test which fields are present, compare
 * fields one at a time and build signatures through StorageCharData and ParamSet. The same file
 * defines the exception for read-only text and the library filters. LibraryFilter matches paths on
 * their Uri text and code on its Title, using a TextSearchCriteria. A match-all subclass of
 * LibraryFilter is exposed as LibraryFilter.Any.
 */
using System;
using System.Linq;
using System.Text;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Serialization;

using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code
{
  public class ReadOnlyTextException : Exception
  {
    public ReadOnlyTextException() : base("Text is readonly") { }
    public ReadOnlyTextException(string message) : base(message) { }
    public ReadOnlyTextException(string message, Exception inner) : base(message, inner) { }
  }

  public static class ICodeExtensions 
  {
    /// <summary>
    /// A Code is returned as it is, a Template builds a new Code through its own CreateCode, and
    /// any other ICode goes to RhinoCode.CreateCode.
    /// </summary>
    public static Code CreateCode(this ICode icode) => icode is Code ? icode as Code : icode is Template ? (icode as Template).CreateCode() : RhinoCode.CreateCode(icode);

    #region Has<X>
    /// <summary>
    /// Guid.Empty counts as having no id.
    /// </summary>
    public static bool HasId(this ICode icode) => !icode.Id.Equals(Guid.Empty);
    public static bool HasLanguageSpec(this ICode icode) => icode.LanguageSpec != LanguageSpec.Any;
    /// <summary>
    /// Title, text and environ id count as absent when they are null, empty or whitespace only.
    /// </summary>
    public static bool HasTitle(this ICode icode) => !string.IsNullOrWhiteSpace(icode.Title);
    public static bool HasText(this ICode icode) => !string.IsNullOrWhiteSpace(icode.Text);
    public static bool HasUri(this ICode icode) => !(icode.Uri is null);
    public static bool HasEnvironId(this ICode icode) => !string.IsNullOrWhiteSpace(icode.EnvironId);
    public static bool HasParams(this ICode icode) => icode.HasInputs() || icode.HasOutputs();
    /// <summary>
    /// A null sequence and an empty sequence both give false.
    /// </summary>
    public static bool HasInputs(this ICode icode) => !(icode.Inputs is null) && icode.Inputs.Any();
    public static bool HasOutputs(this ICode icode) => !(icode.Outputs is null) && icode.Outputs.Any();
    #endregion

    #region Equals<X>
    public static bool EqualsLanguage(this ICode icode, ICode other) => icode.LanguageSpec.Matches(other.LanguageSpec);
    /// <summary>
    /// These comparisons are null-aware: two nulls are equal, and a null on one side only gives
    /// false; string.Equals here is ordinal and case-sensitive.
    /// </summary>
    public static bool EqualsTitle(this ICode icode, ICode other) => !(icode.Title is null) ? icode.Title.Equals(other.Title) : other.Title is null;
    public static bool EqualsText(this ICode icode, ICode other) => !(icode.Text is null) ? icode.Text.Equals(other.Text) : other.Text is null;
    public static bool EqualsUri(this ICode icode, ICode other) => !(icode.Uri is null) ? icode.Uri.Equals(other.Uri) : other.Uri is null;
    public static bool EqualsEnviron(this ICode icode, ICode other) => !(icode.EnvironId is null) ? icode.EnvironId.Equals(other.EnvironId) : other.EnvironId is null;
    /// <summary>
    /// The non-short-circuit &amp; evaluates both the inputs and the outputs comparison, and
    /// SequenceEqual compares Params in order through Param.Equals, which uses name and value type.
    /// </summary>
    public static bool EqualsParams(this ICode icode, ICode other) => (!(icode.Inputs is null) ? icode.Inputs.SequenceEqual(other.Inputs) : other.Inputs is null) & (!(icode.Outputs is null) ? icode.Outputs.SequenceEqual(other.Outputs) : other.Outputs is null);
    #endregion

    #region Compute<X>Signature
    public static string ComputeTextSignature(this ICode icode) => StorageCharData.ComputeSignature(icode.Text);
    public static string ComputeInputSignature(this ICode icode) => ParamSet<Param>.ComputeSignature(icode.Inputs);
    public static string ComputeOuputSignature(this ICode icode) => ParamSet<Param>.ComputeSignature(icode.Outputs);
    #endregion

    /// <summary>
    /// A Code reuses its own Signature. Any other ICode concatenates environ id, text, input
    /// signature and output signature and passes the result to StorageCharData.ComputeSignature, so
    /// Title, Uri, Id and language have no effect on it.
    /// </summary>
    public static string ComputeSignature(this ICode icode)
    {
      if (icode is Code) return (icode as Code).Signature;
      var src = new StringBuilder();
      src.Append(icode.EnvironId);
      src.Append(icode.Text);
      src.Append(ParamSet<Param>.ComputeSignature(icode.Inputs));
      src.Append(ParamSet<Param>.ComputeSignature(icode.Outputs));
      return StorageCharData.ComputeSignature(src.ToString());
    }
  }

  #region Library filter mechanisms
  public class LibraryFilter : ILibraryFilter, IEquatable<LibraryFilter>
  {
    /// <summary>
    /// Any is a StorageEntryAnyFilter, whose Matches overrides return true for every input whatever
    /// the criteria say.
    /// </summary>
    public static LibraryFilter Any { get; } = new StorageEntryAnyFilter();

    protected TextSearchCriteria m_criteria = TextSearchCriteria.Any;

    protected LibraryFilter() { }

    public LibraryFilter(TextSearchCriteria criteria)
    {
      m_criteria = criteria ?? throw new ArgumentNullException(nameof(criteria));
    }

    #region ILibraryFilter
    public virtual bool Matches(ILibraryPath path)
    {
      // A blank search term makes the filter accept every path.
      if (string.IsNullOrWhiteSpace(m_criteria.SearchTerm))
        return true;
      // The whole Uri string is searched, so a term can match any segment or the scheme, not just
      // a name.
      return m_criteria.GetMatches(path.Uri.ToString()).Any();
    }

    public virtual bool Matches(ICode code)
    {
      if (string.IsNullOrWhiteSpace(m_criteria.SearchTerm))
        return true;
      // Code is searched on its Title only; text and parameters are not looked at.
      return m_criteria.GetMatches(code.Title).Any();
    }
    #endregion

    #region IEquatable
    public static bool operator ==(LibraryFilter left, LibraryFilter right)
    {
      // Two nulls compare equal, and a null left operand is unequal to anything else.
      if (left is null)
        return right is null;
      return left.Equals(right);
    }

    public static bool operator !=(LibraryFilter left, LibraryFilter right) =>
      !(left == right);

    public virtual bool Equals(LibraryFilter other)
    {
      if (other is null)
        return false;

      // Only the criteria are compared, not the runtime type, so two filter subclasses with equal
      // criteria compare equal.
      return m_criteria.Equals(other.m_criteria);
    }

    public override bool Equals(object obj) => Equals(obj as LibraryFilter);

    public override int GetHashCode() => m_criteria.GetHashCode();
    #endregion
  }

  internal sealed class StorageEntryAnyFilter : LibraryFilter
  {
    public StorageEntryAnyFilter() : base(TextSearchCriteria.Any) { }

    #region ILibraryFilter
    public override bool Matches(ILibraryPath path) => true;

    public override bool Matches(ICode code) => true;
    #endregion
  }
  #endregion
}
