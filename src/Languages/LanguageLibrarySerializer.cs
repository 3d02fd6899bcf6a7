/*
 * Writes a language library as a type tag, source or uri, plus a nested library entry. Reading
 * dispatches on that tag to the matching static TryReadLibrary.
 */
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Languages
{
  internal sealed class LanguageLibrarySerializer : DataSerializer<ILanguageLibrary>
  {
    public override bool TryWrite(IWriter writer, ILanguageLibrary data)
    {
      switch (data)
      {
        // Source libraries are matched first, so an object that implements both interfaces is
        // written as source.
        case ILanguageSourceLibrary src:
          writer.WriteString("type", "source");
          writer.Write("library", src);
          return true;
        case ILanguageStoredLibrary uri:
          writer.WriteString("type", "uri");
          writer.Write("library", uri);
          return true;
        default:
          return false;
      }
    }
    public override bool TryRead(IReader reader, out ILanguageLibrary data)
    {
      data = null;
      if (reader.TryReadString("type", out string type))
      {
        switch (type)
        {
          case "source":
            return LanguageSourceLibrary.TryReadLibrary(reader.GetReader("library"), out data);
          case "uri":
            return LanguageLibrary.TryReadLibrary(reader.GetReader("library"), out data);
        }
      }
      // A missing or unrecognized tag leaves data null and reports false.
      return false;
    }
  }
}
