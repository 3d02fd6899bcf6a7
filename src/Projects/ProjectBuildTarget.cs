using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Serialization;
using System;
using System.Text;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// Represents the build settings for a target platform and application
  /// used during project build. Note: Edit <see cref="ProjectSettings"/>, unless
  /// you are using the RCP SDK.
  /// </summary>
  public sealed class ProjectBuildTarget : IEquatable<ProjectBuildTarget>, ISerializable
  {
    /// <summary>
    /// Gets a user-friendly title of the build settings.
    /// </summary>
    public string Title { get; private set; } = string.Empty;

    /// <summary>
    /// Gets the host application target specification used for producing project build artifacts.
    /// </summary>
    public HostSpec Host { get; private set; } = HostSpec.Any;

    /// <summary>
    /// Gets a URI friendly identifier that targeting tools can use without any further processing.
    /// </summary>
    public string Slug { get; private set; } = string.Empty;

    private bool _overridesTitle;
    private bool _overridesSlug;

    /// <summary>
    /// Initializes the build settings from deserialization.
    /// </summary>
    [DataConstructor]
    private ProjectBuildTarget()
    {
    }

    /// <summary>
    /// Initializes the build settings with the given application and version.
    /// </summary>
    /// <param name="app">The target host application.</param>
    /// <param name="version">The target host applcation version.</param>
    /// <param name="os">The target host operating system.</param>
    /// <param name="architecture">The target host architecture.</param>
    /// <param name="slug">An optional URI friendly identifier. Defaults to the given settings.</param>
    public ProjectBuildTarget(string app, HostVersionSpec version, TargetOS os = TargetOS.Any, TargetArchitecture architecture = TargetArchitecture.Any, string slug = default)
    {
      Host = new HostSpec(app, version, os, architecture);
      var sb = new StringBuilder();
      sb.Append(app);
      sb.Append($" ({version}");
      if (os > 0 || architecture > 0)
      {
        sb.Append(" -");
        if (os > 0)
          sb.Append($" {os}");
        if (architecture > 0)
          sb.Append($" {architecture}");
      }
      sb.Append(")");
      Title = sb.ToString();
      Slug = Title;
      if (!string.IsNullOrEmpty(slug))
      {
        _overridesSlug = true;
        Slug = slug;
      }
    }

    /// <summary>
    /// Initializes the build settings with the given title, host application, and version.
    /// </summary>
    /// <param name="title">A user-friendly title of the build settings.</param>
    /// <param name="app">The target host application.</param>
    /// <param name="version">The target host applcation version.</param>
    /// <param name="os">The target host operating system.</param>
    /// <param name="architecture">The target host architecture.</param>
    /// <param name="slug">An optional URI friendly identifier. Defaults to the given settings.</param>
    public ProjectBuildTarget(string title, string app, HostVersionSpec version, TargetOS os = TargetOS.Any, TargetArchitecture architecture = TargetArchitecture.Any, string slug = default)
      : this(app, version, os, architecture, slug)
    {
      _overridesTitle = true;
      Title = title;
    }

    /// <inheritdoc/>
    public bool Equals(ProjectBuildTarget other)
    {
      if (other == null)
        return false;

      return object.Equals(Host, other.Host) && string.Equals(Slug, other.Slug);
    }

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
      return Equals(obj as ProjectBuildTarget);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
      return (17 * 23 + Host.GetHashCode()) * 23 + Slug.GetHashCode();
    }

    /// <inheritdoc/>
    public override string ToString() => $"{Title} ({Host})";

    public void Read(IReader reader)
    {
      if (TryReadLegacyFormat(reader, out var hostSpec))
        Host = hostSpec;
      else
        Host = reader.Read<HostSpec>("host");
      var defaults = new ProjectBuildTarget(Host.Name, Host.Version, Host.OS, Host.Architecture);
      Title = defaults.Title;
      Slug = defaults.Slug;
      if (reader.TryReadString("title", out var title))
      {
        _overridesTitle = true;
        Title = title;
      }
      if (reader.TryReadString("slug", out var slug))
      {
        _overridesSlug = true;
        Slug = slug;
      }
    }

    public void Write(IWriter writer)
    {
      writer.Write("host", Host);
      if (_overridesTitle)
        writer.WriteString("title", Title);
      if (_overridesSlug)
        writer.WriteString("slug", Slug);
    }

    /// <remarks>Reads the legacy host format with separate application settings.</remarks>
    private bool TryReadLegacyFormat(IReader reader, out HostSpec hostSpec)
    {
      hostSpec = default;
      if (reader.TryReadString("appName", out var appName))
      {
        var appVersion = HostVersionSpec.Any;
        if (reader.TryRead("appVersion", out HostVersionSpec version))
          appVersion = version;
        var appOS = TargetOS.Any;
        if (reader.TryReadEnum("appOS", out TargetOS os))
          appOS = os;
        var appArch = TargetArchitecture.Any;
        if (reader.TryReadEnum("appArch", out TargetArchitecture arch))
          appArch = arch;
        hostSpec = new HostSpec(appName, appVersion, appOS, appArch);
        return true;
      }
      return false;
    }
  }
}
