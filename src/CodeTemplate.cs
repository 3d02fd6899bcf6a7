/*
 * Builds and compares snapshots of a Code object's language, title, text, storage locations,
 * environment, parameter sets and diagnostics. CreateTemplate always copies the language id, and
 * copies each other part only when its CodeTemplateOptions flag is on and the source part is
 * present, so unset parts keep their defaults. Equality compares the language, title, storage,
 * stage storage, environment, input and output templates and the diagnostics list. The hash uses
 * the language id alone, which stays consistent with Equals because equal templates must share
 * that id.
 */
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Parameters;
using Rhino.Runtime.Code.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code
{
  public struct CodeTemplate : ICodeTemplate, IEquatable<ICodeTemplate>, IEquatable<CodeTemplate>
  {
    public static CodeTemplate CreateTemplate(Code code, CodeTemplateOptions options = null)
    {
      // A null options object becomes one with every flag false, so the result then carries only
      // LanguageId.
      options = options ?? new CodeTemplateOptions();

      var template = new CodeTemplate
      {
        LanguageId = code.Language.Id
      };

      if (options.IncludeTitle)
        template.Title = code.Title;

      if (options.IncludeText)
        template.Text = (string)code.Text;

      // The type pattern also skips a null stage storage, and only its URI string and endpoint
      // title are kept, not the storage object.
      if (options.IncludeStage && code.StageStorage is StageStorage sstorage)
        template.StageStorage = new StorageTemplate() { Uri = sstorage.Uri.ToString(), Title = sstorage.Uri.GetEndpointTitle() };

      if (options.IncludeStorage && code.Storage is IStorage cstorage)
        template.Storage = new StorageTemplate() { Uri = cstorage.Uri.ToString(), Title = cstorage.Title };

      if (options.IncludeEnviron && code.Environ is IEnviron envir)
        template.Environ = new EnvironTemplate { Id = envir.Id };

      if (options.IncludeInputParams && code.Inputs != null)
        template.Inputs = new ParamsTemplate();

      if (options.IncludeOutputParams && code.Outputs != null)
        template.Outputs = new ParamsTemplate();

      // The diagnostics are copied into a new list, so later changes to the code's list do not
      // alter the template.
      if (options.IncludeDiagnostics && code.Diagnostics is IList<Diagnostic> diags)
        template.Diagnostics = new List<Diagnostic>(diags);

      return template;
    }

    public string Name { get; set; }

    public LanguageIdentity LanguageId { get; set; }

    public string Title { get; set; }

    public string Text { get; set; }

    IStorageTemplate ICodeTemplate.Storage => Storage;

    public StorageTemplate Storage { get; set; }

    IStorageTemplate ICodeTemplate.StageStorage => StageStorage;

    public StorageTemplate StageStorage { get; set; }

    IEnvironTemplate ICodeTemplate.Environ => Environ;

    public EnvironTemplate Environ { get; set; }

    IParamsTemplate ICodeTemplate.Inputs => Inputs;

    public ParamsTemplate Inputs { get; set; }

    IParamsTemplate ICodeTemplate.Outputs => Outputs;

    public ParamsTemplate Outputs { get; set; }

    IList<Diagnostic> ICodeTemplate.Diagnostics => Diagnostics;

    public IList<Diagnostic> Diagnostics { get; set; }

    public static bool operator ==(CodeTemplate left, CodeTemplate right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(CodeTemplate left, CodeTemplate right)
    {
      return !left.Equals(right);
    }

    public bool Equals(ICodeTemplate other)
    {
      if (other is null) return false;
      if (LanguageId.Equals(other.LanguageId) is false) return false;
      if (Title != other.Title) return false;
      if (StageStorage.Equals(other.StageStorage) is false) return false;
      if (Storage.Equals(other.Storage) is false) return false;
      if (Environ.Equals(other.Environ) is false) return false;
      if (Inputs.Equals(other.Inputs) is false) return false;
      if (Outputs.Equals(other.Outputs) is false) return false;
      // Two null lists, or the same list instance, count as equal; one null list fails; otherwise
      // items are compared in order with their default equality.
      if (!ReferenceEquals(Diagnostics, other.Diagnostics))
      {
        if (Diagnostics is null || other.Diagnostics is null) return false;
        if (Diagnostics.SequenceEqual(other.Diagnostics) is false) return false;
      }
      return true;
    }

    public bool Equals(CodeTemplate other)
    {
      // Boxing through the interface never yields null, so this always reaches the
      // member-by-member comparison.
      return Equals(other as ICodeTemplate);
    }

    public override bool Equals(object obj)
    {
      if (obj is null) return false;
      if (obj is ICodeTemplate template)
        return Equals(template);
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      return LanguageId.GetHashCode();
    }
  }
}
