/*
 * Base type for a single code item inside a project: it holds the code's URI, title and language
 * plus project-level flags. It can switch its URI between relative and absolute forms against the
 * project URI. It creates a runnable code object through the latest matching language.
 * Serialization writes only values that differ from their defaults, and reading keeps the current
 * value when a key is missing, with a fallback for older exposure data.
 */
using System;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Projects
{
  public abstract class ProjectCode : Template
  {
    #region Constructors

    [DataConstructor]
    protected ProjectCode()
    { }

    /// <summary>
    /// A null URI and a null or empty title both raise ArgumentNullException. The language is
    /// detected only after Uri and Title are set.
    /// </summary>
    public ProjectCode(Uri uri, string title)
    {
      if (uri == null)
        throw new ArgumentNullException(nameof(uri));

      if (string.IsNullOrEmpty(title))
        throw new ArgumentNullException(nameof(title));

      Uri = uri;
      Title = title;

      SetLanguageSpec(); // Will auto-detect 
    }

    /// <summary>
    /// The title is derived from the URI through SetTitle.
    /// </summary>
    public ProjectCode(Uri uri)
    {
      if (uri == null)
        throw new ArgumentNullException(nameof(uri));

      Uri = uri;
      SetTitle(Uri);

      SetLanguageSpec(); // Will auto-detect 
    }

    /// <summary>
    /// Copies identity fields from any ICode, and a missing title falls back to the URI's endpoint
    /// title. A null Uri throws ProjectException.
    /// </summary>
    public ProjectCode(ICode code)
    {
      Uri = code.Uri;
      if (Uri == null)
        throw new ProjectException("Code does not have a valid uri");

      Id = code.Id;
      LanguageSpec = code.LanguageSpec;
      Title = code.Title ?? code.Uri.GetEndpointTitle();
    }

    /// <summary>
    /// Adds the project-only properties on top of the ICode copy.
    /// </summary>
    public ProjectCode(ProjectCode code)
      : this((ICode)code)
    {
      Image = code.Image;
      IsReadOnly = code.IsReadOnly;
      CanExecute = code.CanExecute;
      Exposure = code.Exposure;
    }

    #endregion

    #region New Members

    public abstract ProjectCode Clone();

    /// <summary>
    /// A relative project URI returns this instance itself, not a copy. With an absolute project
    /// URI the result is always a clone. The clone's URI is made relative only when this code's URI
    /// is absolute and lies under the project URI; otherwise it keeps its URI.
    /// </summary>
    public ProjectCode ToRelativeCode(Uri projectUri)
    {
      var code = this;

      if (projectUri.IsAbsoluteUri)
      {
        code = Clone();

        if ((Uri.IsAbsoluteUri) &&
            (projectUri.IsBaseOf(code.Uri)))
        {
          code.Uri = projectUri.GetRelativeUri(code.Uri);
        }
      }

      return code;
    }

    public ProjectCode ToAbsoluteCode(Uri projectUri)
    {
      var code = this;

      if (projectUri.IsAbsoluteUri)
      {
        code = Clone();

        if (!Uri.IsAbsoluteUri)
          code.Uri = new Uri(projectUri, code.Uri);
      }

      return code;
    }

    #endregion

    #region Override Members

    /// <summary>
    /// Text is read so the language can be matched on contents. The new code gets this item's Id
    /// and storage from its URI, and Title is copied only when one is set.
    /// </summary>
    public override Code CreateCode()
    {
      // Create the code
      var code = RhinoCode.Languages.QueryLatest(this, readText: true).CreateCode(Id, Uri.GetStorage());
      
      if (this.HasTitle())
        code.Title = Title;
      
      return code;
    }

    #endregion

    #region Diagnose Members

    /// <summary>
    /// By default no diagnosis is available.
    /// </summary>
    public virtual bool TryDiagnose(out Diagnosis diagnosis)
    {
      diagnosis = null;

      return false;
    }

    #endregion

    #region Public Properties

    public bool IsReadOnly { get; protected set; }

    public ProjectCodeExposure Exposure { get; protected set; }

    public ImageSet Image { get; protected set; } = ImageSet.Empty;

    /// <summary>
    /// Defaults to true, so only a false value needs to be written.
    /// </summary>
    public bool CanExecute { get; protected set; } = true;

    #endregion

    #region ISerializable Members

    /// <summary>
    /// Order mirrors Write; each optional read leaves the current value in place when its key is
    /// missing.
    /// </summary>
    public override void Read(IReader reader)
    {
      ReadId(reader, "id");
      ReadLanguageSpec(reader, "language");
      ReadTitle(reader, "title");
      ReadUri(reader, "uri");
      ReadReadOnly(reader, "readOnly");
      ReadCanExecute(reader, "canRun");
      ReadExposure(reader, "exposure");
      ReadImage(reader, "image");
    }
    
    protected virtual void ReadReadOnly(IReader reader, string name)
    {
      if (reader.TryReadBoolean(name, out bool readOnly))
      {
        IsReadOnly = readOnly;
      }
    }

    protected virtual void ReadCanExecute(IReader reader, string name)
    {
      if (reader.TryReadBoolean(name, out bool canRun))
      {
        CanExecute = canRun;
      }
    }

    /// <summary>
    /// Example: legacy true gives ExposeLegacy, and legacy false with canPublish false gives
    /// Exclude. canPublish only counts when legacy is present. When neither form is found, Exposure
    /// is left unchanged.
    /// </summary>
    protected virtual void ReadExposure(IReader reader, string name)
    {
      // Older data stores a `legacy` flag (and possibly a `canPublish` flag);
      // newer data stores the `ProjectCodeExposure` value itself.

      // Check for legacy first
      if (reader.TryReadBoolean("legacy", out bool legacy))
      {
        Exposure = legacy
          ? ProjectCodeExposure.ExposeLegacy
          : ProjectCodeExposure.Expose;

        if (reader.TryReadBoolean("canPublish", out bool canPublish) && !canPublish)
          Exposure = ProjectCodeExposure.Exclude;
      }
      // If we find the new data... easy.
      else if (reader.TryReadEnum(name, out ProjectCodeExposure exposure))
      {
        Exposure = exposure;
      }
    }

    protected virtual void ReadImage(IReader reader, string name)
    {
      if (reader.TryRead(name, out ImageSet imageSet))
      {
        Image = imageSet;
      }
    }

    public override void Write(IWriter writer)
    {
      WriteId(writer, "id");
      WriteLanguageSpec(writer, "language");
      WriteTitle(writer, "title");
      WriteUri(writer, "uri");
      WriteReadOnly(writer, "readOnly");
      WriteCanExecute(writer, "canRun");
      WriteExposure(writer, "exposure");
      WriteImage(writer, "image");
    }

    /// <summary>
    /// Writes readOnly only when true, the opposite of canRun below, which is written only when
    /// false.
    /// </summary>
    protected virtual void WriteReadOnly(IWriter writer, string name)
    {
      if (IsReadOnly)
        writer.WriteBoolean(name, IsReadOnly);
    }

    protected virtual void WriteCanExecute(IWriter writer, string name)
    {
      if (!CanExecute)
        writer.WriteBoolean(name, CanExecute);
    }
    /// <summary>
    /// Only the new exposure key is written, never legacy or canPublish, so rewritten data uses the
    /// newer form.
    /// </summary>
    protected virtual void WriteExposure(IWriter writer, string name)
    {
      // By default, normal exposure is not writen out
      if (Exposure != ProjectCodeExposure.Expose)
      {
        writer.WriteEnum(name, Exposure);
      }
    }

    protected virtual void WriteImage(IWriter writer, string name)
    {
      if (Image.HasImage)
      {
        writer.Write(name, Image);
      }
    }

    #endregion
  }
}
