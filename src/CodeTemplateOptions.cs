/*
 * Flags choosing which parts of a Code object CreateTemplate copies; each defaults to false, so a
 * fresh instance copies only the language id.
 */
namespace Rhino.Runtime.Code
{
  public class CodeTemplateOptions
  {
    public bool IncludeDiagnostics { get; set; }

    public bool IncludeEnviron { get; set; }

    public bool IncludeInputParams { get; set; }

    public bool IncludeOutputParams { get; set; }

    public bool IncludeStage { get; set; }

    public bool IncludeStorage { get; set; }

    public bool IncludeText { get; set; }

    public bool IncludeTitle { get; set; }
  }
}
