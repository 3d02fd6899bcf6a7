/*
 * Base edit context for a template edited through a widget of type TWidget. It holds the identity,
 * library, template and current theme. Subclasses supply the widget and apply edits, and call
 * OnEdited to raise Edited.
 */
using System;
using System.Threading.Tasks;

namespace Rhino.Runtime.Code.Editing
{
  public abstract class TemplateEditContext<TWidget> : ITemplateEditContext
    where TWidget: class
  {
    #region Vars...
    protected EditorTheme m_theme;
    #endregion

    public EditorIdentity Id { get; }
    public event ValidatedContextHandler Edited;

    public Result Result { get; protected set; } = Result.Ok;

    public string Title { get; protected set; }
    public TemplateProperties Properties { get; protected set; }
    public Template Template { get; }
    public ILibrary Library { get; protected set; }

    public TemplateEditContext(EditorIdentity id, ILibrary library, Template template, EditorTheme theme)
    {
      Id = id;

      Library = library;
      Template = template;
      m_theme = theme;
    }

    #region IEditContext Inpl.
    /// <summary>
    /// Returns the subclass widget only when it is a TW; for any other requested type it returns
    /// null instead of throwing.
    /// </summary>
    TW IEditContext.GetWidget<TW>()
    {
      if(GetWidget() is TW widget)
        return widget;

      return null;
    }
    #endregion

    #region ITemplateEditContext Impl.
    public abstract TWidget GetWidget();
    public abstract void ApplyEdits();

    /// <summary>
    /// The theme is stored before OnThemeChanged runs, so overrides already see the new value; the
    /// task is already complete when returned.
    /// </summary>
    public Task SetTheme(EditorTheme theme)
    {
      m_theme = theme;
      OnThemeChanged();
      return Task.CompletedTask;
    }
    #endregion

    #region Utility
    protected void OnEdited() => Edited?.Invoke(this);
    protected virtual void OnThemeChanged() { }
    protected virtual void OnLibraryChanged() { }
    #endregion

    protected virtual void Dispose(bool disposing) { }
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
