/*
 * Holds a fixed snapshot of a piece of code: its id, language, title, text, location, environment,
 * parameters and signature. It can be built from explicit values or copied from any ICode, and
 * CreateCode turns the snapshot back into a Code.
 */
using System;
using System.Collections.Generic;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code
{
  public class CodeState : Template
  {
    /// <summary>
    /// Passes this state to RhinoCode, which builds the Code object.
    /// </summary>
    public override Code CreateCode() => RhinoCode.CreateCode(this);

    /// <summary>
    /// Set only by a constructor, so the Signature it backs stays fixed for the life of the state.
    /// </summary>
    protected readonly string m_signature = string.Empty;

    public CodeState(
      Guid id, LanguageSpec languageSpec,
      string title,
      string text, Uri uri, string environId,
      IEnumerable<Param> inputs, IEnumerable<Param> outputs,
      string signature
    )
      : base()
    {
      this.Id           = id;
      this.LanguageSpec = languageSpec;
      this.Title        = title;
      this.Text         = text;
      this.Uri          = uri;
      this.EnvironId    = environId;
      this.Inputs       = inputs;
      this.Outputs      = outputs;
      this.m_signature  = signature;
    }

    /// <summary>
    /// Copies every value the public constructor takes from an existing ICode, including its
    /// signature.
    /// </summary>
    protected CodeState(ICode code)
      : this(code.Id, code.LanguageSpec, code.Title, code.Text, code.Uri, code.EnvironId, code.Inputs, code.Outputs, code.Signature)
    { }

    public override string Signature => m_signature;
  }
}
