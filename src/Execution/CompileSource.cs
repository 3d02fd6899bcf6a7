/*
 * Holds source text to compile and an optional path. The text is given directly or loaded from
 * storage through a URI or a code object.
 */
using System;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Execution
{
  public class CompileSource
  {
    public string Text { get; }
    public string Path { get; } = string.Empty;

    public CompileSource(string text)
    {
      // Null text is refused; empty text is accepted.
      if (text == null)
        throw new ArgumentNullException(nameof(text));

      Text = text;
    }

    public CompileSource(string text, string path) :
      this(text)
    {
      // A null path is refused; without this constructor Path stays an empty string.
      if (path == null)
        throw new ArgumentNullException(nameof(path));

      Path = path;
    }

    /// <summary>
    /// Path keeps the URI's string form, whereas the URI-only constructor stores the URI's file
    /// path.
    /// </summary>
    public CompileSource(string text, Uri uri) :
      this(text, uri.ToString())
    {
    }

    public CompileSource(Uri uri)
    {
      var storage = uri.GetStorage();
      Text = storage.Load().Data.GetCharacters();
      Path = uri.ToPath();
    }

    public CompileSource(ICode code)
    {
      // Inline text takes precedence over loading from the code's URI.
      if (code.HasText()) Text = code.Text;
      else if (code.HasUri())
      {
        var storage = code.Uri.GetStorage();
        Text = storage.Load().Data.GetCharacters();
      }

      Path = code.Uri?.ToPath();
    }
  }
}
