using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using System;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// Represents a path to a code project.
  /// </summary>
  public abstract class ProjectPath : LibraryPath
  {
    /// <summary>
    /// Gets the Id of the Project.
    /// </summary>
    public Guid Id { get; private set; }

    /// <summary>
    /// Gets whether or not this project is locked from editing.
    /// </summary>
    public bool IsReadOnly { get; private set; }

    public bool IsReadOnlyCollection { get; private set; }

    /// <summary>
    /// Initializes a readable/writable project path reference.
    /// </summary>
    [DataConstructor]
    protected ProjectPath() : base()
    {
    }

    /// <summary>
    /// Initializes a readable/writable project path reference.
    /// </summary>
    /// <param name="id">Project Id</param>
    /// <param name="uri">Project connection URI.</param>
    /// <param name="readOnly">True if the project should be opened as read-only.</param>
    /// <param name="readOnlyCollection">True if only projects from this collection should be opened as read-only.</param>
    protected ProjectPath(Guid id, Uri uri, bool readOnly = false, bool readOnlyCollection = false) : this(id, uri, LanguageSpec.Any, readOnly, readOnlyCollection) { }

    /// <summary>
    /// Initializes a readable/writable project path reference.
    /// </summary>
    /// <param name="id">Project Id</param>
    /// <param name="uri">Project connection URI.</param>
    /// <param name="languageSpec">Project language spec.</param>
    /// <param name="readOnly">True if the project should be opened as read-only.</param>
    /// <param name="readOnlyCollection">True if only projects from this collection should be opened as read-only.</param>
    protected ProjectPath(Guid id, Uri uri, LanguageSpec languageSpec, bool readOnly = false, bool readOnlyCollection = false) : base(languageSpec, uri)
    {
      Id = id;
      IsReadOnly = readOnly;
      IsReadOnlyCollection = readOnlyCollection;
    }

    /// <summary>
    /// Attempts to get a <see cref="Diagnosis"/> report for the project at this <see cref="ProjectPath"/>.
    /// </summary>
    /// <param name="diagnosis">A code diagnosis report.</param>
    /// <returns>True if diagnostics are supported.</returns>
    public virtual bool TryDiagnose(out Diagnosis diagnosis)
    {
      diagnosis = default;
      return false;
    }

    /// <inheritdoc/>
    public override void Read(IReader reader)
    {
      Id = reader.ReadGuid("id");
      if (reader.TryReadBoolean("readOnly", out bool readOnly))
        IsReadOnly = readOnly;
    }

    /// <inheritdoc/>
    public override void Write(IWriter writer)
    {
      writer.WriteGuid("id", Id);
      if (IsReadOnly)
        writer.WriteBoolean("readOnly", IsReadOnly);
    }
  }
}
