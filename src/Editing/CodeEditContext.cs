/*
 * Fixes the code type of the two-argument edit context to Code, and passes every constructor
 * argument unchanged to the base.
 */
using Rhino.Runtime.Code.Environments;

namespace Rhino.Runtime.Code.Editing;

public abstract class CodeEditContext<TWidget> : CodeEditContext<TWidget, Code> where TWidget : class
{
  protected CodeEditContext(EditorIdentity id, Code code, EditorOptions options, EditorTheme theme) : base(id, code, options, theme)
  { }
}
