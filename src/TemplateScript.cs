/*
 * A sealed SourceCode template whose CreateCode gives each created Code a new Guid, so codes
 * created from the same template never share the template's id.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code
{
  public sealed class TemplateScript : SourceCode
  {
    public override Code CreateCode() => ResetCodeId(base.CreateCode(), System.Guid.NewGuid());

    [DataConstructor]
    private TemplateScript() { }
    public TemplateScript(string title, string text) : base(title, text) { }
    public TemplateScript(LanguageSpec langSpec, string title, string text) : base(langSpec, title, text) { }
    public TemplateScript(LanguageSpec langSpec, ICode code) : base(langSpec, code) { }
    public TemplateScript(ICode code) : base(code) { }
  }
}
