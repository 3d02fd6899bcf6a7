/*
 * Read-only view of string-keyed options. It uses the same typed lookup rules as ContextOptions: a
 * value is returned only when present, non-null and assignable to T.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Rhino.Runtime.Code.Execution
{
  public class ReadOnlyContextOptions : IEnumerable<string>
  {
    protected readonly IReadOnlyDictionary<string, object?> m_params;

    public static ReadOnlyContextOptions Empty { get; } = new();

    private ReadOnlyContextOptions()
    {
      // Backs the shared Empty instance with an empty dictionary.
      m_params = new ReadOnlyDictionary<string, object?>(
        new Dictionary<string, object?>());
    }

    public ReadOnlyContextOptions(IDictionary<string, object?> options)
    {
      // Wraps the given dictionary rather than copying it, so later changes made to that
      // dictionary remain visible here.
      m_params = new ReadOnlyDictionary<string, object?>(options);
    }

    public ReadOnlyContextOptions(ReadOnlyContextOptions options)
    {
      // Shares the other instance's dictionary instead of copying it.
      m_params = options.m_params;
    }

    public object? this[string key] => m_params[key];

    public T Get<T>(string key)
    {
      if (m_params.TryGetValue(key, out var value) && value is not null &&
          typeof(T).IsAssignableFrom(value.GetType()))
      {
        return (T)value;
      }

      throw new KeyNotFoundException();
    }

    public T Get<T>(string key, T defaultValue)
    {
      if (m_params.TryGetValue(key, out var value) && value is not null &&
          typeof(T).IsAssignableFrom(value.GetType()))
      {
        return (T)value;
      }

      // Absent, null or wrongly typed values fall back to the default.
      return defaultValue;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public IEnumerator<string> GetEnumerator()
    {
      return m_params.Keys.GetEnumerator();
    }
  }
}
