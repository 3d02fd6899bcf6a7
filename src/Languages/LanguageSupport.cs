/*
 * Provides a base for language support services tied to one Code subtype. Each ISupport member is
 * implemented explicitly. It checks the matching capability flag, casts the incoming Code to
 * TCode, and forwards to a public virtual overload that subclasses override. The default overloads
 * return empty results or the unchanged text. BeginSupport and EndSupport forward the same way,
 * without a capability check. CompleteMembers builds member-name completions by reflection for
 * subclasses to reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.Runtime.Code.Diagnostics;

using Diagnostic = Rhino.Runtime.Code.Diagnostics.Diagnostic;
using Code = Rhino.Runtime.Code.Code;
using System.Diagnostics;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages
{
  public abstract class LanguageSupport<TCode> : ISupport where TCode : Code
  {
    /// <summary>
    /// Common method names that CompleteMembers leaves out, so they do not crowd method
    /// completions.
    /// </summary>
    protected static readonly string[] s_exclude =
    {
      "ToString", "Equals", "GetHashCode", "ReferenceEquals", "GetType", "Dispose"
    };

    /// <summary>
    /// Public instance and static members only. Without FlattenHierarchy, public static members
    /// declared on base types are not returned.
    /// </summary>
    private const BindingFlags FLAGS = BindingFlags.Instance
      | BindingFlags.Static
      | BindingFlags.Public;

    public virtual LanguageSyntax Syntax { get; } = LanguageSyntax.None;
    public abstract SupportCapabilities Capabilities { get; }

    public virtual Editing.EditorLibrary GetLibrary() => null;

    public virtual Editing.EditorLibrary GetLibrary(string libraryName)
    {
      // Loads by assembly name. Any load failure is swallowed, and the method returns null instead
      // of throwing.
      Assembly assembly = null;
      try { assembly = Assembly.Load(libraryName); }
      catch (Exception) { }
      if (assembly != null) return Editing.AssemblyEditorLibrary.FromAssembly(assembly);
      return null;
    }

    public virtual IEnumerable<char> GetCompletionTriggers() => new[]
    {
      ' ', '.', '('
    };

    /// <summary>
    /// Code of the wrong runtime type is rejected with ArgumentTypeException before the typed hook
    /// runs.
    /// </summary>
    void ISupport.BeginSupport(Code code)
    {
      if (code is TCode typedCode)
      {
        BeginSupport(typedCode);
        return;
      }

      throw new ArgumentTypeException(nameof(code), typeof(TCode));
    }

    public virtual void BeginSupport(TCode code) { }

    void ISupport.EndSupport(Code code)
    {
      if (code is TCode typedCode)
      {
        EndSupport(typedCode);
        return;
      }

      throw new ArgumentTypeException(nameof(code), typeof(TCode));
    }

    public virtual void EndSupport(TCode code) { }

    IEnumerable<Diagnostic> ISupport.Diagnose(SupportRequest request, Code code, DiagnoseOptions options)
    {
      // The capability flag is checked before the type. A support lacking CanDiagnose throws
      // NotImplementedException even when the argument has the right type.
      if (Capabilities.CanDiagnose)
      {
        if (code is TCode typedCode)
          return Diagnose(request, typedCode, options);

        throw new ArgumentTypeException(nameof(code), typeof(TCode));
      }

      throw new NotImplementedException();
    }

    public virtual IEnumerable<Diagnostic> Diagnose(SupportRequest request, TCode code, DiagnoseOptions options)
      => Enumerable.Empty<Diagnostic>();

    string ISupport.Format(SupportRequest request, Code code, FormatOptions options)
    {
      if (Capabilities.CanFormat)
      {
        if (code is TCode typedCode)
          return Format(request, typedCode, options);

        throw new ArgumentTypeException(nameof(code), typeof(TCode));
      }

      throw new NotImplementedException();
    }

    /// <summary>
    /// The default returns the text unchanged, so setting CanFormat without overriding this has no
    /// visible effect.
    /// </summary>
    public virtual string Format(SupportRequest request, TCode code, FormatOptions options) => code.Text;

    IEnumerable<HoverInfo> ISupport.Hover(SupportRequest request, Code code, int position, HoverOptions options)
    {
      if (Capabilities.CanHover)
      {
        if (code is TCode typedCode)
          return Hover(request, typedCode, position, options);

        throw new ArgumentTypeException(nameof(code), typeof(TCode));
      }

      throw new NotImplementedException();
    }

    public virtual IEnumerable<HoverInfo> Hover(SupportRequest request, TCode code, int position, HoverOptions options)
      => Enumerable.Empty<HoverInfo>();

    IEnumerable<CompletionInfo> ISupport.Complete(SupportRequest request, Code code, int position, CompleteOptions options)
    {
      if (Capabilities.CanComplete)
      {
        if (code is TCode typedCode)
          return Complete(request, typedCode, position, options);

        throw new ArgumentTypeException(nameof(code), typeof(TCode));
      }

      throw new NotImplementedException();
    }

    public virtual IEnumerable<CompletionInfo> Complete(SupportRequest request, TCode code, int position, CompleteOptions options)
      => Enumerable.Empty<CompletionInfo>();

    IEnumerable<SignatureInfo> ISupport.CompleteSignature(SupportRequest request, Code code, int position, CompleteSignatureOptions options)
    {
      // Signature help shares the CanComplete flag with Complete instead of having its own check.
      if (Capabilities.CanComplete)
      {
        if (code is TCode typedCode)
          return CompleteSignature(request, typedCode, position, options);

        throw new ArgumentTypeException(nameof(code), typeof(TCode));
      }

      throw new NotImplementedException();
    }

    public virtual IEnumerable<SignatureInfo> CompleteSignature(SupportRequest request, TCode code, int position, CompleteSignatureOptions options)
      => Enumerable.Empty<SignatureInfo>();

    protected virtual IEnumerable<CompletionInfo> CompleteMembers(SupportRequest request, object obj)
    {
      // A null object yields no completions instead of failing on GetType.
      if (obj == null)
        return Enumerable.Empty<CompletionInfo>();

      return CompleteMembers(request, obj.GetType());
    }

    protected virtual IEnumerable<CompletionInfo> CompleteMembers(SupportRequest request, Type type)
    {
      // Collected in a HashSet, so entries that are equal under CompletionInfo's equality are
      // added only once.
      var completion = new HashSet<CompletionInfo>();

      // For an enum type only the value names are offered, and no fields or methods are scanned.
      // For example, DayOfWeek yields Sunday through Saturday.
      if (type.IsEnum)
      {
        foreach (var enumValue in Enum.GetValues(type))
          completion.Add(new CompletionInfo(enumValue.ToString()!, CompletionKind.EnumMember));

        return completion;
      }

      foreach (var field in type.GetFields(FLAGS))
      {
        // Members marked DebuggerBrowsable Never are hidden from completion, as they are from a
        // debugger view.
        if (ExecVariable.TryGetDebuggerBrowsable(field, out var visibility) && visibility == DebuggerBrowsableState.Never)
          continue;

        completion.Add(new CompletionInfo(field.Name, CompletionKind.Field));
      }

      foreach (var prop in type.GetProperties(FLAGS))
      {
        if (ExecVariable.TryGetDebuggerBrowsable(prop, out var visibility) && visibility == DebuggerBrowsableState.Never)
          continue;

        // Indexers get a bracket suffix, so the usual indexer named Item appears as Item[].
        if (prop.GetIndexParameters().Length != 0)
          completion.Add(new CompletionInfo($"{prop.Name}[]", CompletionKind.Property));
        else
          completion.Add(new CompletionInfo(prop.Name, CompletionKind.Property));
      }

      foreach (var method in type.GetMethods(FLAGS))
      {
        if (ExecVariable.TryGetDebuggerBrowsable(method, out var visibility) && visibility == DebuggerBrowsableState.Never)
          continue;

        // IsSpecialName drops accessor, event and operator methods such as get_Count or
        // op_Addition. These either already appear through their property or are not called by
        // name.
        if (method.IsSpecialName || s_exclude.Contains(method.Name))
          continue;

        completion.Add(new CompletionInfo(method.Name, CompletionKind.Method));
      }

      return completion;
    }
  }
}
