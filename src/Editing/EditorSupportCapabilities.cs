/*
 * Per-service on/off flags that EditorSupport and EditContext check before calling a language
 * service.
 */
namespace Rhino.Runtime.Code.Editing
{
    public sealed class EditorSupportCapabilities
    {
        public bool Diagnostics { get; set; }
        public bool Formatting { get; set; }
        public bool Hover { get; set; }
        public bool Completion { get; set; }
    }
}
