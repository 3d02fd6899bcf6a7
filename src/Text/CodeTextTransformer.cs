using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Text
{
  public abstract class CodeTextTransformer : CodeTransformer, ICodeTextTransformer
  { }

  public abstract class CodeTextTransformer<TOptions> : CodeTransformer<TOptions>, ICodeTextTransformer<TOptions> where TOptions : CodeTransformOptions
  {
  }
}
