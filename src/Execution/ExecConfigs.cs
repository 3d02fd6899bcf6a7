/*
 * Holds the settings for one execution: standard streams, globals, arguments, search paths,
 * caching and free-form string settings.
 */
using System.Collections.Generic;
using System.IO;

namespace Rhino.Runtime.Code.Execution
{
  public sealed class ExecConfigs
  {
    public Stream StandardInput { get; set; }

    public Stream StandardOutput { get; set; }

    public Stream StandardError { get; set; }

    /// <summary>
    /// These collections start empty and have private setters, so callers fill them but never find
    /// them null.
    /// </summary>
    public Dictionary<string, object> Globals { get; private set; } = new Dictionary<string, object>();

    public List<string> Arguments { get; private set; } = new List<string>();

    public List<string> SearchPaths { get; private set; } = new List<string>();

    private readonly Dictionary<string, string> _customConfigs = new Dictionary<string, string>();

		public string Get(string key, string defaultValue)
    {
      string value;
      if (_customConfigs.TryGetValue(key, out value)) return value;
      return defaultValue;
    }

    /// <summary>
    /// Write-only; it overwrites any existing key, and Get reads the value back or returns the
    /// supplied default.
    /// </summary>
    public string this[string key]
    {
      set { _customConfigs[key] = value; }
    }

    public bool AllowCaching { get; set; } = true;
  }
}
