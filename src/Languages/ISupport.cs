/*
 * Defines editor support for a language, together with hooks that rewrite text. ISupport answers
 * diagnose, format, hover, completion and signature requests for a Code, each with its own options
 * type. The hover and completion requests also take a position. The transformer interfaces share a
 * memberless base. Their generic forms return a bool and hand out rewritten text, and the
 * positional form also hands out a shifted position.
 */
using System.Collections.Generic;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;

namespace Rhino.Runtime.Code.Languages
{
    public interface ISupport
    {
        SupportCapabilities Capabilities { get; }
        LanguageSyntax Syntax { get; }
        EditorLibrary GetLibrary();
        EditorLibrary GetLibrary(string module);
        IEnumerable<Diagnostic> Diagnose(SupportRequest request, Code code, DiagnoseOptions options);
        string Format(SupportRequest request, Code code, FormatOptions options);
        IEnumerable<HoverInfo> Hover(SupportRequest request, Code code, int position, HoverOptions options);
        IEnumerable<CompletionInfo> Complete(SupportRequest request, Code code, int position, CompleteOptions options);
        IEnumerable<SignatureInfo> CompleteSignature(SupportRequest request, Code code, int position, CompleteSignatureOptions options);
        IEnumerable<char> GetCompletionTriggers();
        /// <summary>
        /// BeginSupport and EndSupport take the same Code and are paired by name; the interface
        /// itself does not enforce their order.
        /// </summary>
        void BeginSupport(Code code);
        void EndSupport(Code code);
    }

    public interface ISupportTextTransformer { }

    /// <summary>
    /// Diagnose and format transformers get text only; the hover, complete and signature
    /// transformers below also receive and return a position.
    /// </summary>
    public interface ISupportDiagnoseTransformer : ISupportTextTransformer<DiagnoseOptions> { }

    public interface ISupportFormatTransformer : ISupportTextTransformer<FormatOptions> { }

    public interface ISupportHoverTransformer : ISupportTextWithPositionTransformer<HoverOptions> { }

    public interface ISupportCompleteTransformer : ISupportTextWithPositionTransformer<CompleteOptions> { }

    public interface ISupportCompleteSignatureTransformer : ISupportTextWithPositionTransformer<CompleteSignatureOptions> { }

    public interface ISupportTextTransformer<TOptions> : ISupportTextTransformer
    {
        bool Transform(ICode code, string text, TOptions options, out string xformedText);
    }

    public interface ISupportTextWithPositionTransformer<TOptions> : ISupportTextTransformer
    {
        bool Transform(ICode code, string text, int position, TOptions options, out string xformedText, out int xformedPosition);
    }
}
