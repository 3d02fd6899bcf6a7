/*
 * Marker types for transformers that rewrite plain text, one over the untyped transformer and one
 * over the options-typed transformer; they add no members.
 */
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Text
{
  public interface ICodeTextTransformer : ICodeTransformer { }

  public interface ICodeTextTransformer<TOptions> : ICodeTextTransformer where TOptions : CodeTransformOptions { }

  public abstract class CodeTextTransformer : CodeTransformer, ICodeTextTransformer
  { }

  public abstract class CodeTextTransformer<TOptions> : CodeTransformer<TOptions>, ICodeTextTransformer<TOptions> where TOptions : CodeTransformOptions
  {
  }
}
