/*
 * Describes one stored script by address, title and language, and turns that description into a
 * runnable code object. Constructors take an address, a storage or an existing code object,
 * require a usable address, and set the title and language spec. The TryCreate helpers wrap these
 * constructors so that failure is reported as false. CreateCode looks up the newest matching
 * language and builds code bound to the storage at the entry's address. Read and Write use the
 * same three keys, so a written entry reads back whole.
 */
using System;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Registry;

namespace Rhino.Runtime.Code.Storage
{
  public class StorageEntry: Template
  {
    /// <summary>
    /// Any exception from the constructor, such as the one thrown for a null uri, is swallowed. The
    /// out value stays null and the method returns false.
    /// </summary>
    public static bool TryCreate(Uri uri, out StorageEntry sourceCode)
    {
      sourceCode = null;
      try
      {
        sourceCode = new StorageEntry(uri);
        return true;
      }
      catch
      {
      }

      return false;
    }

    public static bool TryCreate(LanguageSpec langSpec, Uri uri, out StorageEntry sourceCode)
    {
      sourceCode = null;
      try
      {
        sourceCode = new StorageEntry(uri, langSpec);
        return true;
      }
      catch
      {
      }

      return false;
    }

    public static bool TryCreate(ICode code, out StorageEntry sourceCode)
    {
      sourceCode = null;
      try
      {
        sourceCode = new StorageEntry(code);
        return true;
      }
      catch
      {
      }

      return false;
    }

    /// <summary>
    /// Looks up the latest language strictly against this entry. When one is found, the new code
    /// gets this entry's Id and the storage resolved from Uri, and the title is copied only if one
    /// was set. When no language matches, CodeLanguageNotFoundException is thrown.
    /// </summary>
    public override Code CreateCode()
    {
      var language = RhinoCode.Languages.QueryLatest(this, readText: true);
      if (language != null)
      {
        var code = language.CreateCode(
          id: this.Id,
          storage: this.Uri.GetStorage());
        if (this.HasTitle())
          code.Title = this.Title;

        return code;
      }

      throw new CodeLanguageNotFoundException(this);
    }

    /// <summary>
    /// Same steps as CreateCode, but the language is found from the given spec and without the
    /// strict flag.
    /// </summary>
    protected Code CreateCode(LanguageSpec languageSpec)
    {
      var language = RhinoCode.Languages.QueryLatest(languageSpec);
      if (language != null)
      {
        var code = language.CreateCode(
          id: this.Id,
          storage: this.Uri.GetStorage());
        if (this.HasTitle())
          code.Title = this.Title;

        return code;
      }

      throw new CodeLanguageNotFoundException(this);
    }

    /// <summary>
    /// Parameterless constructor marked for the serializer, which fills the fields afterwards
    /// through Read.
    /// </summary>
    [DataConstructor]
    protected StorageEntry()
    {
    }

    /// <summary>
    /// The title is derived from the address, and the language spec is set by SetLanguageSpec
    /// rather than passed in.
    /// </summary>
    public StorageEntry(Uri uri)
    {
      this.Uri = uri;
      if (this.Uri == null)
        throw new ArgumentNullException("uri");

      this.SetTitle(this.Uri);
      this.SetLanguageSpec();
    }

    public StorageEntry(Uri uri, Languages.LanguageSpec languageSpec)
    {
      this.Uri = uri;
      if (this.Uri == null)
        throw new ArgumentNullException("uri");

      this.SetTitle(this.Uri);
      this.LanguageSpec = languageSpec;
    }

    /// <summary>
    /// A storage without an address is rejected with StorageException rather than
    /// ArgumentNullException, since the storage argument itself was given.
    /// </summary>
    public StorageEntry(IStorage storage)
    {
      if (storage == null)
        throw new ArgumentNullException("storage");

      this.Uri = storage.Uri;
      if (this.Uri == null)
        throw new StorageException("Storage does not have valid uri");

      this.SetTitle(this.Uri);
      this.SetLanguageSpec();
    }

    public StorageEntry(IStorage storage, Languages.LanguageSpec languageSpec)
    {
      if (storage == null)
        throw new ArgumentNullException("storage");

      this.Uri = storage.Uri;
      if (this.Uri == null)
        throw new StorageException("Storage does not have valid uri");

      this.SetTitle(this.Uri);
      this.LanguageSpec = languageSpec;
    }

    public StorageEntry(ICode code)
      : this(code, code.LanguageSpec)
    {
    }

    public StorageEntry(ICode code, Uri baseUri)
      : this(code, baseUri, code.LanguageSpec)
    {
    }

    /// <summary>
    /// Keeps the code's own address and title. The language spec passed in may differ from the
    /// code's own.
    /// </summary>
    public StorageEntry(ICode code, Languages.LanguageSpec languageSpec)
    {
      if (code == null)
        throw new ArgumentNullException("code");

      this.Uri = code.Uri;
      if (this.Uri == null)
        throw new StorageException("Code does not have a valid uri");

      this.LanguageSpec = languageSpec;
      this.Title = code.Title;
    }

    public StorageEntry(ICode code, Uri baseUri, Languages.LanguageSpec languageSpec)
    {
      if (code == null)
        throw new ArgumentNullException("code");

      if (baseUri == null)
        throw new ArgumentNullException("baseUri");

      // A code with no address is placed under baseUri, with its title used as the path relative
      // to that base. Otherwise the code's address is combined with baseUri.
      if (code.Uri == null)
      {
        this.Uri = new Uri(baseUri, code.Title);
      }
      else
      {
        if (code.Uri.IsAbsoluteUri)
          throw new StorageException("Code can not have absolute uri");

        this.Uri = new Uri(baseUri, code.Uri);
      }

      this.LanguageSpec = languageSpec;
      this.Title = code.Title;
    }

    /// <summary>
    /// Equality here means the addresses match; title and language are ignored.
    /// </summary>
    public override bool Equals(ICode other) => this.EqualsUri(other);

    /// <summary>
    /// Must stay in step with Write: both use the same three keys, language, title and uri.
    /// </summary>
    public override void Read(IReader reader)
    {
      this.ReadLanguageSpec(reader, "language");
      this.ReadTitle(reader, "title");
      this.ReadUri(reader, "uri");
    }

    public override void Write(IWriter writer)
    {
      this.WriteLanguageSpec(writer, "language");
      this.WriteTitle(writer, "title");
      this.WriteUri(writer, "uri");
    }
  }
}
