/*
 * Wraps an existing code object or a bare Uri as a template-shaped query that carries text, title
 * and Uri, and cannot itself produce code.
 */
using Rhino.Runtime.Code.Storage;
using System;

namespace Rhino.Runtime.Code.Languages
{
  sealed class LanguageSpecQuery : Template
  {
    public override Code CreateCode()
    {
      throw new NotSupportedException();
    }

    public LanguageSpecQuery(ICode icode)
    {
      if (icode == null) throw new ArgumentNullException(nameof(icode));
      Text = icode.Text;
      Title = icode.Title;
      Uri = icode.Uri;

      ReadText();
    }

    public LanguageSpecQuery(Uri uri)
    {
      if (uri == null) throw new ArgumentNullException(nameof(uri));
      Uri = uri;

      ReadText();
    }

    private void ReadText()
    {
      // Storage is loaded only when no text was copied in, so text from the code object takes
      // precedence over the Uri's contents.
      if (!this.HasText() && this.HasUri())
      {
        var entry = Uri.GetStorage().Load();
        Text = entry.Data.GetCharacters();
      }
    }
  }
}
