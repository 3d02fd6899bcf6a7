using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// Represents a collection of resource libraries required by a code project.
  /// </summary>
  public class ProjectLibraries : LanguageLibrarySet
  {
    /// <summary>
    /// Occurs when a project library has changed.
    /// </summary>
    public event ProjectLibrariesChangedEventHandler Changed;

    /// <summary>
    /// Initializes the Libraries container with no items.
    /// </summary>
    [DataConstructor]
    public ProjectLibraries()
    {
    }

    /// <summary>
    /// Initializes the Libraries container and adds library items.
    /// </summary>
    public ProjectLibraries(IEnumerable<ILanguageLibrary> libraries)
      : base(libraries)
    {
    }

    /// <summary>
    /// Returns a new set of project libraries relative to the given project URI.
    /// </summary>
    public ProjectLibraries ToRelativeLibraries(System.Uri projectUri)
    {
      var relativeLibraries = new List<ILanguageLibrary>();
      if (projectUri.IsAbsoluteUri)
      {
        foreach (var library in m_libraries)
        {
          if (library is ILanguageStoredLibrary storedLibrary)
            relativeLibraries.Add((ILanguageLibrary)storedLibrary.ToRelativeLibrary(projectUri));
          else
            relativeLibraries.Add(library);
        }
      }
      else
        relativeLibraries.AddRange(m_libraries);
      return new ProjectLibraries(relativeLibraries);
    }

    /// <summary>
    /// Returns a new set of project libraries absolute to the given project URI.
    /// </summary>
    public ProjectLibraries ToAbsoluteLibraries(System.Uri projectUri)
    {
      var absoluteLibraries = new List<ILanguageLibrary>();
      if (projectUri.IsAbsoluteUri)
      {
        foreach (var library in m_libraries)
        {
          if (library is ILanguageStoredLibrary storedLibrary)
            absoluteLibraries.Add((ILanguageLibrary)storedLibrary.ToAbsoluteLibrary(projectUri));
          else
            absoluteLibraries.Add(library);
        }
      }
      else
        absoluteLibraries.AddRange(m_libraries);
      return new ProjectLibraries(absoluteLibraries);
    }

    /// <inheritdoc/>
    protected override void OnSetChanged(EventArgs args)
    {
      Changed?.Invoke(this, new ProjectLibrariesChangedEventArgs(args.Kind, args.Library));
    }
  }
}
