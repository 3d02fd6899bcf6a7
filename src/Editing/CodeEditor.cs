/*
 * Abstract editor contract: each editor has an identity, answers whether it supports a widget
 * type, and creates an edit context for code.
 */
namespace Rhino.Runtime.Code.Editing
{
  public abstract class CodeEditor : CodeEditor<Code> { }
  public abstract class CodeEditor<TCode>
    where TCode: Code
  {
    public abstract EditorIdentity Id { get; }

    public abstract bool CanEdit<TWidget>()
      where TWidget: class;

    public abstract ICodeEditContext Edit<TWidget>(TCode code, EditorOptions options, EditorTheme theme) where TWidget: class;
  }
}
