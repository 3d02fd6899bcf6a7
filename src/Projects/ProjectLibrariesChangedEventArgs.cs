using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// Arguments for project library change events.
  /// </summary>
  public class ProjectLibrariesChangedEventArgs : LibrarySet<ILanguageLibrary>.EventArgs
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="changeKind"></param>
    /// <param name="library"></param>
    public ProjectLibrariesChangedEventArgs(LibrarySet<ILanguageLibrary>.EventArgs.Kinds changeKind, ILanguageLibrary library)
      : base(changeKind, library)
    { }
  }
}
