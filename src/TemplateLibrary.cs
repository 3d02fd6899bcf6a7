/*
 * A library of TemplateScripts for one language spec, whose Uri is RhinoCode.Base followed by the
 * spec's taxon Uri and "templates". Both Add overloads wrap their input in a TemplateScript tagged
 * with the library's spec and add it through LockAndAdd. The language is serialized after the base
 * data, and only when it is not Any.
 */
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code
{
  public sealed class TemplateLibrary : Library<TemplateScript>
  {
    public static TemplateLibrary Empty { get; } = new TemplateLibrary();

    [DataConstructor]
    public TemplateLibrary() : this(LanguageSpec.Any)
    {
    }

    public TemplateLibrary(LanguageSpec languageSpec) : base(new System.Uri($"{RhinoCode.Base}{languageSpec.Taxon.ToUri()}templates"), languageSpec)
    {
    }

    public void Add(string title, string text)
    {
      LockAndAdd(new TemplateScript(LanguageSpec, title, text));
    }

    public void Add(ICode code)
    {
      LockAndAdd(new TemplateScript(LanguageSpec, code));
    }

    public override void Read(IReader reader)
    {
      base.Read(reader);

      if (reader.TryRead("language", out LanguageSpec languageSpec))
        LanguageSpec = languageSpec;
    }

    public override void Write(IWriter writer)
    {
      base.Write(writer);

      if (LanguageSpec != LanguageSpec.Any)
        writer.Write("language", LanguageSpec);
    }
  }
}
