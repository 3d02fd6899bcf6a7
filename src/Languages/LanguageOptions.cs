/*
 * Empty abstract base for the settings object returned by Language.Options.
 */
namespace Rhino.Runtime.Code.Languages
{
  public abstract class LanguageOptions { }
}
