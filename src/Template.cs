/*
 * An abstract ICode base that holds id, language spec, title, text, environ id, inputs, outputs
 * and Uri; subclasses supply CreateCode. Helpers resolve a language through RhinoCode.Languages
 * and a storage from the Uri through RhinoCode.StorageSites. Serialization reads and writes each
 * field under a fixed key, writes only the fields that are present, and encodes text as base64.
 * The nested Storage class exposes the template's text as storage data, writes stores back into
 * the template and then queries its language spec again.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Serialization;

using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code
{
  public abstract class Template : ICode, ISerializable, IEquatable<ICode>, IComparable<ICode>
  {
    public Uri Uri { get; protected set; }

    public abstract Code CreateCode();

    public bool TryCreateCode(out Code code)
    {
      // Any exception from CreateCode is swallowed and reported as false with a null code.
      try { code = CreateCode(); return true; }
      catch { code = null; return false; }
    }

    /// <summary>
    /// Overwrites the id on the given Code and returns the same instance, so a subclass can give
    /// each created Code a fresh id.
    /// </summary>
    protected Code ResetCodeId(Code code, Guid id)
    {
      code.Id = id;
      return code;
    }

    /// <summary>
    /// For a non-Code, the signature is built from environ id, text and parameters, not from Title
    /// or Id.
    /// </summary>
    public virtual string Signature => this.ComputeSignature();

    protected void SetLanguageSpec()
    {
      LanguageSpec = RhinoCode.Languages.QuerySpec(this, false);
    }

    protected void SetTitle(Uri uri)
    {
      if (uri is null) return;
      Title = uri.GetEndpointTitle();
    }

    protected void SetText(IStorage storage)
    {
      if (storage is null) return;
      // The storage is loaded immediately and its data decoded to characters; a null storage
      // leaves Text unchanged.
      Text = StorageCharData.GetCharacters(storage.Load().Data, null);
    }

    /// <summary>
    /// Each instance gets a new Guid unless Read replaces it.
    /// </summary>
    public Guid Id { get; protected set; } = Guid.NewGuid();
    public LanguageSpec LanguageSpec { get; protected set; } = LanguageSpec.Any;

    public string Title { get; protected set; } = string.Empty;
    public string Text { get; protected set; } = string.Empty;
    public string EnvironId { get; protected set; } = string.Empty;

    public IEnumerable<Param> Inputs { get; protected set; } = new List<Param>();
    public IEnumerable<Param> Outputs { get; protected set; } = new List<Param>();

    public virtual bool CanEdit<TWidget>() where TWidget : class
    {
      RhinoCode.Languages.QueryLatest(LanguageSpec);

      // This base class always answers false; derived templates may override it.
      return false;
    }

    public virtual Editing.ITemplateEditContext Edit<TWidget>(ILibrary library, Editing.EditorTheme theme) where TWidget : class
    {
      return null;
    }

    public ILanguage GetLanguage()
    {
      if (TryGetLanguage(out var language))
        return language;
      throw new CodeLanguageNotFoundException(this);
    }

    public bool TryGetLanguage(out ILanguage language)
    {
      // With no explicit spec, the language is looked up from the template itself; otherwise the
      // latest language for the spec is used. A null result from either lookup gives false, and
      // GetLanguage then throws CodeLanguageNotFoundException.
      if (LanguageSpec.Any == LanguageSpec)
      {
        var cand = RhinoCode.Languages.QueryLatest(this, false);
        if (cand != null)
        {
          language = cand;
          return true;
        }
      }
      else
      {
        var cand = RhinoCode.Languages.QueryLatest(LanguageSpec);
        if (cand != null)
        {
          language = cand;
          return true;
        }
      }

      language = null;
      return false;
    }

    public IStorage GetStorage()
    {
      if (TryGetStorage(out var storage))
        return storage;
      throw new StorageException($"Can not determine storage for {this}");
    }

    public bool TryGetStorage(out IStorage storage)
    {
      var uri = Uri;
      // With no Uri, or with no storage site that creates a storage for it, the result is false;
      // GetStorage turns that into a StorageException.
      if (uri is object)
      {
        var cand = RhinoCode.StorageSites.CreateStorage(uri);
        if (cand is object)
        {
          storage = cand;
          return true;
        }
      }

      storage = null;
      return false;
    }

    public string GetBase64Text()
    {
      return StorageCharData.ToBase64(Text);
    }

    public virtual int CompareTo(ICode other)
    {
      if (other is null) return 1;
      // Blank titles sort before non-blank ones, and two blank titles compare equal; for example,
      // "" against "a" gives -1, while non-blank titles use string.CompareTo.
      if (string.IsNullOrEmpty(Title)) return string.IsNullOrEmpty(other.Title) ? 0 : -1;
      return Title.CompareTo(other.Title);
    }

    public virtual bool Equals(ICode other)
    {
      if (other is null) return false;
      // Equality is by Id alone, across any ICode implementation.
      return Id == other.Id;
    }

    public override bool Equals(object obj)
    {
      return this.Equals(obj as ICode);
    }

    public override int GetHashCode()
    {
      return this.LanguageSpec.GetHashCode();
    }

    public override string ToString()
    {
      string cand = string.IsNullOrEmpty(Title) ? $"{Id}" : Title;
      return Uri is null ? $"\"{cand}\"" : $"\"{cand}\" @ {Uri}";
    }

    #region Serialization
    public virtual void Read(IReader reader)
    {
      // Keys are read in a fixed order, and a missing key keeps the current value, so a payload
      // without "id" keeps the Guid from the field initializer.
      ReadId(reader, "id");
      ReadLanguageSpec(reader, "language");
      ReadTitle(reader, "title");
      ReadText(reader, "text");
      ReadUri(reader, "uri");
      ReadEnvironId(reader, "environId");
      ReadInputs(reader, "inputs");
      ReadOutputs(reader, "outputs");
    }

    protected virtual void ReadLanguageSpec(IReader reader, string name)
    {
      if (reader.TryRead(name, out LanguageSpec languageSpec)) LanguageSpec = languageSpec;
    }

    protected virtual void ReadId(IReader reader, string name)
    {
      if (reader.TryReadGuid(name, out var id)) Id = id;
    }

    protected virtual void ReadTitle(IReader reader, string name)
    {
      if (reader.TryReadString(name, out string title)) Title = title;
    }

    protected virtual void ReadText(IReader reader, string name)
    {
      // Text is stored as base64 characters and decoded here, mirroring GetBase64Text in
      // WriteText.
      if (reader.TryReadString(name, out string text)) Text = StorageCharData.StringFromBase64Chars(text, null);
    }

    protected virtual void ReadUri(IReader reader, string name)
    {
      if (reader.TryReadUri(name, out Uri uri)) Uri = uri;
    }

    protected virtual void ReadEnvironId(IReader reader, string name)
    {
      if (reader.TryReadString(name, out string environ)) EnvironId = environ;
    }

    protected virtual void ReadInputs(IReader reader, string name)
    {
      // A read array replaces the whole Inputs list rather than adding to it.
      if (reader.TryReadArray(name, out Param[] inputs)) Inputs = inputs;
    }

    protected virtual void ReadOutputs(IReader reader, string name)
    {
      if (reader.TryReadArray(name, out Param[] outputs)) Outputs = outputs;
    }

    public virtual void Write(IWriter writer)
    {
      // The keys mirror Read; each field is written only when its Has check passes, so default
      // values round-trip by being left out.
      WriteId(writer, "id");
      WriteLanguageSpec(writer, "language");
      WriteTitle(writer, "title");
      WriteText(writer, "text");
      WriteUri(writer, "uri");
      WriteEnvironId(writer, "environId");
      WriteInputs(writer, "inputs");
      WriteOutputs(writer, "outputs");
    }

    protected virtual void WriteLanguageSpec(IWriter writer, string name)
    {
      if (this.HasLanguageSpec())
        writer.Write(name, LanguageSpec);
    }

    protected virtual void WriteId(IWriter writer, string name)
    {
      if (this.HasId())
        writer.WriteGuid(name, Id);
    }

    protected virtual void WriteTitle(IWriter writer, string name)
    {
      if (this.HasTitle())
        writer.WriteString(name, Title);
    }

    protected virtual void WriteText(IWriter writer, string name)
    {
      if (this.HasText())
        writer.WriteString(name, this.GetBase64Text());
    }

    protected virtual void WriteUri(IWriter writer, string name)
    {
      if (this.HasUri())
        writer.WriteUri(name, Uri);
    }

    protected virtual void WriteEnvironId(IWriter writer, string name)
    {
      if (this.HasEnvironId())
        writer.WriteString(name, EnvironId);
    }

    protected virtual void WriteInputs(IWriter writer, string name)
    {
      if (Inputs.Any())
        writer.WriteArray(name, Inputs);
    }

    protected virtual void WriteOutputs(IWriter writer, string name)
    {
      if (Outputs.Any())
        writer.WriteArray(name, Outputs);
    }
    #endregion

    #region Storage
    /// <summary>
    /// A storage backed by a template's Text: loads return that text, and stores write into it and
    /// refresh the language spec.
    /// </summary>
    public class Storage : Rhino.Runtime.Code.Storage.Storage
    {
      private DateTime _lastWrite;
      protected Template m_template;

      public override Uri Uri { get; protected set; }
      public override string Title { get; protected set; }

      /// <summary>
      /// The default Uri is RhinoCode.Base followed by "storage/" and the template id in lower
      /// case.
      /// </summary>
      public Storage(Template template) : this(template, new Uri($"{RhinoCode.Base}storage/{template.Id.ToString().ToLower()}")) { }

      public Storage(Template template, Uri uri)
      {
        if (template is null) throw new ArgumentNullException(nameof(template));
        // The template must have a non-empty Id.
        if (template.Id == Guid.Empty) throw new Exception("Template does not have a unique id");
        if (uri is null) throw new ArgumentNullException(nameof(uri));

        Uri = uri;
        // Only a null template Title falls back to the Uri endpoint; an empty title is kept as it
        // is.
        Title = template.Title ?? uri.GetEndpointTitle();
        IsReadOnly = false;

        InitState(uri);

        m_template = template;
      }

      public override DateTime GetLastWrite() { return _lastWrite; }

      protected LanguageSpec QueryLanguageSpec()
      {
        // The registry's answer for the template is preferred; the template's existing spec is
        // used only when that query fails.
        if (RhinoCode.Languages.TryQuerySpec(m_template, out var cand, false))
          return cand;

        return m_template.LanguageSpec;
      }

      protected void UpdateLanguageSpec()
      {
        m_template.LanguageSpec = QueryLanguageSpec();
      }

      protected override StorageData LoadData()
      {
        if (m_template.Text is null)
          return StorageData.Empty;

        return new StorageCharData(m_template.Text);
      }

      protected override void StoreData(StorageData data)
      {
        // The UTC timestamp read by GetLastWrite is recorded first, then the text is written, and
        // the language is queried again so that new text can change the template's spec.
        _lastWrite = DateTime.UtcNow;
        m_template.Text = StorageCharData.GetCharacters(data);
        UpdateLanguageSpec();
      }
    }
    #endregion
  }
}
