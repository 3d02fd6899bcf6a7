/*
 * Adds a line limit to the caching specifier, 32 by default or set by the constructor, for
 * subclasses that parse code text.
 */
namespace Rhino.Runtime.Code.Text
{
  public abstract class CodeSpecifierByText<TResult> : CodeSpecifier<TResult> where TResult : CodeSpecifierResult
  {
    protected int m_maxlines = 32;

    protected CodeSpecifierByText(TResult defaultResult) : base(defaultResult)
    { }

    protected CodeSpecifierByText(TResult defaultResult, int maxLines)
        : base(defaultResult) => m_maxlines = maxLines;
  }
}
