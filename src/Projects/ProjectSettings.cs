using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using System;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// Represents settings of a code project.
  /// </summary>
  public class ProjectSettings : ISerializable
  {
    /// <summary>
    /// Gets or sets the <see cref="Uri"/> path to where build output is written to.
    /// </summary>
    /// <remarks>The build path must be relative and cannot be in the project root.</remarks>
    public virtual Uri BuildPath
    {
      get => m_buildPath;
      set => OnBuildPathSet(value);
    }
    protected Uri m_buildPath = DefaultBuildPath;

    /// <summary>
    /// Gets or sets the default target platform and application used during project build.
    /// </summary>
    public virtual ProjectBuildTarget BuildTarget { get => m_buildTarget; set => OnBuildTargetSet(value); }
    protected ProjectBuildTarget m_buildTarget;

    /// <summary>
    /// Gets or sets the default target distribution format and platform used for publishing the project.
    /// </summary>
    public virtual ProjectPublishTarget PublishTarget { get => m_publishTarget; set => OnPublishTargetSet(value); }
    protected ProjectPublishTarget m_publishTarget;

    /// <summary>
    /// Gets the default build path ("build/") shared by all projects.
    /// </summary>
    public static Uri DefaultBuildPath { get; } = new Uri("build/", UriKind.Relative);

    /// <summary>
    /// Initializes a new instance of project settings with no settings.
    /// </summary>
    [DataConstructor]
    public ProjectSettings()
    {
    }

    /// <summary>
    /// Initializes a new instance of project settings with the given settings.
    /// </summary>
    /// <param name="buildTarget">Target platform and application used during project build.</param>
    /// <param name="publishTarget">Target distribution format and platform used during project publishing.</param>
    public ProjectSettings(ProjectBuildTarget buildTarget, ProjectPublishTarget publishTarget)
    {
      BuildTarget = buildTarget;
      PublishTarget = publishTarget;
    }

    /// <summary>
    /// Initializes a new instance of project settings by copying another project settings.
    /// </summary>
    /// <param name="settings"></param>
    public ProjectSettings(ProjectSettings settings)
    {
      BuildPath = settings.BuildPath;
      BuildTarget = settings.BuildTarget;
      PublishTarget = settings.PublishTarget;
    }

    public Uri GetBuildPathAt(IStorage storage)
    {
      if (!BuildPath.IsAbsoluteUri)
      {
        var storageUri = storage?.Uri;
        if (storageUri != null)
          return new Uri(storageUri, BuildPath);
      }
      return BuildPath;
    }

    /// <summary>
    /// Sets the build output path.
    /// </summary>
    protected virtual void OnBuildPathSet(Uri uri)
    {
      m_buildPath = uri ?? DefaultBuildPath;
    }

    /// <summary>
    /// Sets the build target.
    /// </summary>
    protected virtual void OnBuildTargetSet(ProjectBuildTarget target)
    {
      m_buildTarget = target;
    }

    /// <summary>
    /// Sets the publish target.
    /// </summary>
    protected virtual void OnPublishTargetSet(ProjectPublishTarget target)
    {
      m_publishTarget = target;
    }

    /// <summary>
    /// Reads project settings from a serialized format.
    /// </summary>
    public virtual void Read(IReader reader)
    {
      ReadBuildPath(reader, "buildPath");
      ReadBuildTarget(reader, "buildTarget");
      ReadPublishTarget(reader, "publishTarget");
    }

    /// <summary>
    /// Writes project settings to a serialized format.
    /// </summary>
    public virtual void Write(IWriter writer)
    {
      WriteBuildPath(writer, "buildPath");
      WriteBuildTarget(writer, "buildTarget");
      WritePublishTarget(writer, "publishTarget");
    }

    protected virtual void ReadBuildPath(IReader reader, string name)
    {
      if (reader.TryReadString(name, out var path))
      {
        var uri = path.ToUri(UriKind.RelativeOrAbsolute, null);
        if (uri != null)
          BuildPath = uri;
      }
    }

    protected virtual void WriteBuildPath(IWriter writer, string name)
    {
      if (BuildPath != default)
        writer.WriteUri(name, BuildPath);
    }

    protected virtual void ReadBuildTarget(IReader reader, string name)
    {
      if (reader.TryRead(name, out ProjectBuildTarget target))
        BuildTarget = target;
    }

    protected virtual void WriteBuildTarget(IWriter writer, string name)
    {
      if (BuildTarget != default)
        writer.Write(name, BuildTarget);
    }

    protected virtual void ReadPublishTarget(IReader reader, string name)
    {
      if (reader.TryRead(name, out ProjectPublishTarget target))
        PublishTarget = target;
    }

    protected virtual void WritePublishTarget(IWriter writer, string name)
    {
      if (PublishTarget != default)
        writer.Write(name, PublishTarget);
    }
  }
}
