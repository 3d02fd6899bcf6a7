/*
 * Base transformers that rewrite code text for a build context and report through their return
 * value whether they produced new text. The generic form accepts any options through the interface
 * and converts foreign options with CreateOptions before calling its typed Transform.
 * CachingCodeTransformer keeps signatures of the last text, inputs and outputs, so that subclasses
 * can skip work when nothing has changed.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Text
{
  public interface ICodeTransformer
  {
    bool Transform(BuildContext context, ICode code, string text, out string xformedText, CodeTransformOptions options);
  }

  public abstract class CodeTransformer : ICodeTransformer
  {
    public abstract bool Transform(BuildContext context, ICode code, string text, out string xformedText, CodeTransformOptions options);
  }

  public abstract class CodeTransformer<TOptions> : ICodeTransformer where TOptions : CodeTransformOptions
  {
    protected abstract TOptions CreateOptions(CodeTransformOptions options);

    bool ICodeTransformer.Transform(BuildContext context, ICode code, string text, out string xformedText, CodeTransformOptions options)
    {
      // Options already of type TOptions pass through as they are; anything else, including null,
      // goes to CreateOptions.
      return options is TOptions opt
          ? Transform(context, code, text, out xformedText, opt)
          : Transform(context, code, text, out xformedText, CreateOptions(options));
    }

    public abstract bool Transform(BuildContext context, ICode code, string text, out string xformedText, TOptions options);
  }

  public abstract class CachingCodeTransformer : CodeTransformer
  {
    protected string m_textsignature = string.Empty;
    protected string m_inputssignature = string.Empty;
    protected string m_outputssignature = string.Empty;

    /// <summary>
    /// Each check records the new signature on a mismatch, so the first call after a change returns
    /// false and a repeat call with the same text returns true.
    /// </summary>
    protected bool IsSameText(string text)
    {
      var signature = StorageCharData.ComputeSignature(text);
      if (signature == m_textsignature) return true;
      m_textsignature = signature;
      return false;
    }

    protected bool IsSameInputs(ICode code)
    {
      var signature = ParamSet<Param>.ComputeSignature(code.Inputs);
      if (signature == m_inputssignature) return true;
      m_inputssignature = signature;
      return false;
    }

    /// <summary>
    /// Stores the signature without comparing, so the next IsSameInputs compares against it.
    /// </summary>
    protected void CacheInputSignature(ICode code) =>
        m_inputssignature = code.ComputeInputSignature();

    protected bool IsSameOutputs(ICode code)
    {
      var signature = ParamSet<Param>.ComputeSignature(code.Outputs);
      if (signature == m_outputssignature) return true;
      m_outputssignature = signature;
      return false;
    }

    protected void CacheOutputSignature(ICode code) =>
        m_outputssignature = code.ComputeOuputSignature();
  }
}
