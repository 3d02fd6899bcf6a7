/*
 * Mutable bag of string-keyed options. Each constructor copies its source into a new dictionary,
 * so later changes to the source do not flow in. Typed lookups return a value only when it is
 * present, non-null and assignable to T. Set without a value stores true, and UnSet stores false
 * rather than removing the key.
 */
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Execution
{
  public class ContextOptions : IEnumerable<string>
  {
    protected readonly IDictionary<string, object?> m_params;

    public ContextOptions()
    {
      m_params = new Dictionary<string, object?>();
    }

    public ContextOptions(IDictionary<string, object?> options)
    {
      m_params = new Dictionary<string, object?>(options);
    }

    public ContextOptions(ContextOptions options)
    {
      m_params = new Dictionary<string, object?>(options.m_params);
    }

    public ContextOptions(ReadOnlyContextOptions options)
    {
      m_params = new Dictionary<string, object?>();
      Merge(options);
    }

    public object? this[string key]
    {
      // Absent keys throw KeyNotFoundException, unlike the Get overload that takes a default.
      get => m_params[key];
      set => m_params[key] = value;
    }

    public T Get<T>(string key)
    {
      // A null value or a type mismatch counts as missing: with "5" stored as a string,
      // Get<int>("x") throws.
      if (m_params.TryGetValue(key, out var value) && value is not null &&
          typeof(T).IsAssignableFrom(value.GetType()))
      {
        return (T)value;
      }

      throw new KeyNotFoundException();
    }

    public T? Get<T>(string key, T? defaultValue)
    {
      if (m_params.TryGetValue(key, out var value) && value is not null &&
          typeof(T).IsAssignableFrom(value.GetType()))
      {
        return (T)value;
      }

      return defaultValue;
    }

    public void Set(string key)
    {
      Set(key, true);
    }

    public void Set(string key, object? value)
    {
      m_params[key] = value;
    }

    public void UnSet(string key)
    {
      Set(key, false);
    }

    public void Merge(ContextOptions options)
    {
      // Incoming values overwrite existing keys of the same name.
      foreach (var kvp in options.m_params)
        m_params[kvp.Key] = kvp.Value;
    }

    public void Merge(ReadOnlyContextOptions options)
    {
      foreach (var key in options)
        m_params[key] = options[key];
    }

    public ReadOnlyContextOptions ToReadOnlyContextOptions()
    {
      // ReadOnlyDictionary wraps the live dictionary without copying, so later Sets here show
      // through the returned view.
      return new ReadOnlyContextOptions(m_params);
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
