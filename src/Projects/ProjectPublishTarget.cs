using Rhino.Runtime.Code.Serialization;
using System;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// Represents the publish settings for a target distribution format and
  /// platform used for project publishing. Note: Edit <see cref="ProjectSettings"/>,
  /// unless you are using the RCP SDK and its API for writing these settings.
  /// </summary>
  public sealed class ProjectPublishTarget : ISerializable
  {
    /// <summary>
    /// Gets a user-friendly title of the project publish target.
    /// </summary>
    public string Title { get; private set; }

    /// <summary>
    /// Initializes the project publish target from deserialization.
    /// </summary>
    [DataConstructor]
    private ProjectPublishTarget()
    {
    }

    public ProjectPublishTarget(string title)
    {
      if (string.IsNullOrWhiteSpace(title)) throw new ArgumentException("title can not be null or empty");
      Title = title;
    }

    public void Read(IReader reader)
    {
      Title = reader.ReadString("title");
    }

    public void Write(IWriter writer)
    {
      writer.WriteString("title", Title);
    }
  }
}
