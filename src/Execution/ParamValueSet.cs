/*
 * Holds named parameter values for one conversion direction and runs conversion and marshalling
 * over them. Each name maps to a ParamValue entry in a concurrent dictionary; setting a value
 * replaces the entry with one built from the old entry and the new value, while converter changes
 * and resets act on the existing entry. Typical use is to set values, attach converters, call
 * Convert, Marsh or ConvertAndMarsh according to ConvertPolicy, then read results with Get or
 * TryGet. Get and TryGet treat a stored Missing.Value as no value, and the value setters refuse
 * it.
 */
using Rhino.Runtime.Code.Languages;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Rhino.Runtime.Code.Execution
{
  public abstract class ParamValueSet : IParamValueSet, IEquatable<ParamValueSet>
  {
    private readonly ConcurrentDictionary<string, ParamValue> _values = new ConcurrentDictionary<string, ParamValue>();

    public ConvertDirection Direction { get; }

    public ConvertPolicy ConvertPolicy { get; set; } = ConvertPolicy.ConvertAndMarshByLanguage;

    public bool ResetOnConvertError { get; set; }

    /// <summary>
    /// Returns a copied list of names, so callers can enumerate it while the set changes.
    /// </summary>
    public IEnumerable<string> Parameters => _values.Keys.ToList();

    public ParamValueSet(ConvertDirection direction)
    {
      Direction = direction;
    }

    #region Item

    public object this[string name]
    {
      // Unlike Get, the indexer hands back a stored Missing.Value as is; an unknown name throws
      // KeyNotFoundException.
      get => _values[name].Value;

      set => Set(name, value);
    }

    #endregion Item

    #region Contains

    public bool Contains(string name) => _values.ContainsKey(name);

    public bool Contains(Param param) => Contains(param.Name);

    #endregion Contains

    #region Get

    public object Get(string name)
    {
      var value = _values[name].Value;
      // An entry that exists but holds Missing.Value reads as absent, so Get throws the same
      // KeyNotFoundException as for an unknown name.
      if (ReferenceEquals(Missing.Value, value))
        throw new KeyNotFoundException();
      return value;
    }

    public object Get(Param param) => Get(param.Name);

    public bool TryGet(string name, out object value)
    {
      value = null;
      if (_values.TryGetValue(name, out var paramVal))
      {
        if (ReferenceEquals(Missing.Value, paramVal.Value))
          return false;

        value = paramVal.Value;
        return true;
      }
      return false;
    }

    public bool TryGet(Param param, out object value) => TryGet(param.Name, out value);

    #endregion Get

    #region Get<T>

    /// <summary>
    /// Casts directly, so a mismatched type throws InvalidCastException and a null value throws
    /// when TValue is a value type.
    /// </summary>
    public TValue Get<TValue>(string name) => (TValue)_values[name].Value;

    public TValue Get<TValue>(Param param) => Get<TValue>(param.Name);

    public bool TryGet<TValue>(string name, out TValue value)
    {
      value = default;
      if (_values.TryGetValue(name, out var paramVal))
      {
        // A stored null counts as no value here, although the non-generic TryGet returns it as
        // found.
        if (paramVal.Value == null)
          return false;

        if (ReferenceEquals(Missing.Value, paramVal.Value))
          return false;

        // Accepts only values whose runtime type is assignable to TValue, so a boxed int asked for
        // as long returns false rather than being converted.
        if (typeof(TValue).IsAssignableFrom(paramVal.Value.GetType()))
        {
          value = (TValue)paramVal.Value;
          return true;
        }
      }
      return false;
    }

    public bool TryGet<TValue>(Param param, out TValue value) => TryGet(param.Name, out value);

    #endregion Get<T>

    #region Set

    public void Set(string name)
    {
      if (_values.TryGetValue(name, out var val))
      {
        val.ResetValue();
      }
      else
      {
        _values[name] = new ParamValue();
      }
    }

    public void Set(Param param)
    {
      if (_values.TryGetValue(param.Name, out var val))
      {
        // For a strict parameter whose type supplies a default, the entry is reset to that
        // default; otherwise the parameterless reset runs.
        if (param.IsStrict && param.ValueType.Type.TryGetDefaultValue(out object defaultValue))
          val.ResetValue(defaultValue);
        else
          val.ResetValue();
      }
      else if (param.IsStrict && param.ValueType.Type.TryGetDefaultValue(out object defaultValue))
      {
        _values[param.Name] = new ParamValue(defaultValue);
      }
      else
      {
        _values[param.Name] = new ParamValue();
      }
    }

    public void Set(string name, object value, bool canMarsh = true, bool canReset = true)
    {
      if (ReferenceEquals(Missing.Value, value))
        throw new ArgumentException("Can not set value to " + typeof(Missing).FullName);

      if (_values.TryGetValue(name, out var val))
      {
        // An existing name gets a new entry built from the old one plus the new value, rather than
        // a mutated entry.
        _values[name] = new ParamValue(val, value, canMarsh, canReset);
      }
      else
      {
        _values[name] = new ParamValue(value, canMarsh, canReset);
      }
    }

    public void Set(Param param, object value, bool canMarsh = true, bool canReset = true)
    {
      if (ReferenceEquals(Missing.Value, value))
        throw new ArgumentException("Can not set value to " + typeof(Missing).FullName);

      if (param.IsStrict)
      {
        // A null value is checked as object, so a strict parameter rejects null unless its type
        // accepts object; a strict int parameter given null, for example, throws.
        var valueType = value?.GetType() ?? typeof(object);
        if (!param.ValueType.Type.IsAssignableFrom(valueType))
          throw new Exception("value type does not match param type");
      }

      if (_values.TryGetValue(param.Name, out var val))
      {
        _values[param.Name] = new ParamValue(val, value, canMarsh, canReset);
      }
      else
      {
        _values[param.Name] = new ParamValue(value, canMarsh, canReset);
      }
    }

    public bool TrySet(string name, object value, bool canMarsh = true, bool canReset = true)
    {
      // Any exception from Set, including the Missing.Value and strict-type checks, is swallowed
      // and reported as false.
      try
      {
        Set(name, value, canMarsh, canReset);
        return true;
      }
      catch { }

      return false;
    }

    public bool TrySet(Param param, object value, bool canMarsh = true, bool canReset = true)
    {
      try
      {
        Set(param, value, canMarsh, canReset);
        return true;
      }
      catch { }

      return false;
    }

    #endregion

    #region Converter

    public IParamValueConverter GetConverter(string name) => _values[name].Converter;

    public IParamValueConverter GetConverter(Param param) => _values[param.Name].Converter;

    public bool TryGetConverter(string name, out IParamValueConverter converter) => TryGetConverter<IParamValueConverter>(name, out converter);

    public bool TryGetConverter(Param param, out IParamValueConverter converter) => TryGetConverter<IParamValueConverter>(param.Name, out converter);

    public bool TryGetConverter<TConverter>(string name, out TConverter converter)
    {
      converter = default;
      if (_values.TryGetValue(name, out var val))
      {
        if (val.Converter is TConverter cast)
        {
          converter = cast;
          return true;
        }
      }
      return false;
    }

    public bool TryGetConverter<TConverter>(Param param, out TConverter converter) => TryGetConverter(param.Name, out converter);

    /// <summary>
    /// Changes the existing entry in place and throws KeyNotFoundException for an unknown name;
    /// TrySetConverter returns false instead.
    /// </summary>
    public void SetConverter(string name, IParamValueConverter converter) => _values[name].Converter = converter;

    public void SetConverter(Param param, IParamValueConverter converter) => _values[param.Name].Converter = converter;

    public bool TrySetConverter(string name, IParamValueConverter converter)
    {
      if (_values.TryGetValue(name, out var val))
      {
        val.Converter = converter;
        return true;
      }
      return false;
    }

    public bool TrySetConverter(Param param, IParamValueConverter converter) => TrySetConverter(param.Name, converter);

    #endregion Converter

    #region Convert

    public void ConvertAndMarsh(ILanguage language) => Convert(ConvertPolicy, language);

    public void Convert(ConvertPolicy policy, ILanguage language)
    {
      switch (policy)
      {
        case ConvertPolicy.Convert:
        case ConvertPolicy.ConvertAndMarshByLanguage:
          // Both policies go to the private Convert, which converts every entry only when the
          // policy includes the Convert flag.
          Convert(policy);
          break;

        case ConvertPolicy.Marsh:
          Marsh(policy, language);
          break;

        case ConvertPolicy.ConvertAndMarsh:
          if (language == null)
            throw new ParamConverterException("language can not be null when marshalling values");

          // Order follows direction: outgoing values are marshalled before conversion and incoming
          // ones converted before marshalling; either way marshalling is skipped for entries whose
          // converter reports it can marsh.
          if (Direction == ConvertDirection.Outgoing)
          {
            foreach (var pair in _values)
            {
              var paramVal = pair.Value;
              if (!paramVal.ConverterCanMarsh)
                paramVal.Marsh(language, pair.Key, Direction, ResetOnConvertError);

              paramVal.Convert(pair.Key, Direction, ResetOnConvertError);
            }
          }
          else
          {
            foreach (var pair in _values)
            {
              var paramVal = pair.Value;
              paramVal.Convert(pair.Key, Direction, ResetOnConvertError);

              if (!paramVal.ConverterCanMarsh)
                paramVal.Marsh(language, pair.Key, Direction, ResetOnConvertError);
            }
          }
          break;

        // These policies, and any unlisted value, leave all entries untouched.
        case ConvertPolicy.Skip:
        case ConvertPolicy.MarshByLanguage:
        default:
          break;
      }
    }

    public void Convert() => Convert(ConvertPolicy);

    void Convert(ConvertPolicy policy)
    {
      if (policy.HasFlag(ConvertPolicy.Convert))
      {
        foreach (var pair in _values)
        {
          pair.Value.Convert(pair.Key, Direction, ResetOnConvertError);
        }
      }
    }

    public void Marsh(ILanguage language) => Marsh(ConvertPolicy, language);

    void Marsh(ConvertPolicy policy, ILanguage language)
    {
      // The null check runs before the flag test, so a null language throws even when the policy
      // would marshal nothing.
      if (language == null)
        throw new ParamConverterException("language can not be null when marshalling values");

      if (policy.HasFlag(ConvertPolicy.Marsh))
      {
        foreach (var pair in _values)
        {
          pair.Value.Marsh(language, pair.Key, Direction, ResetOnConvertError);
        }
      }
    }

    #endregion Convert

    #region Reset

    /// <summary>
    /// Removes every entry, names included, whereas ResetValues keeps the names and resets each
    /// entry.
    /// </summary>
    public void Reset() => _values.Clear();

    public void ResetValue(string name) => _values[name].ResetValue();

    public void ResetValue(Param param) => _values[param.Name].ResetValue();

    public bool TryResetValue(string name)
    {
      if (_values.TryGetValue(name, out var val))
      {
        val.ResetValue();
        return true;
      }
      return false;
    }

    public bool TryResetValue(Param param)
    {
      if (_values.TryGetValue(param.Name, out var val))
      {
        val.ResetValue();
        return true;
      }
      return false;
    }

    public void ResetValues()
    {
      foreach (var key in _values.Keys)
      {
        _values[key].ResetValue();
      }
    }

    public void ResetValues(IEnumerable<Param> parameters)
    {
      foreach (var param in parameters)
      {
        // Names not in the set are skipped rather than throwing.
        if (_values.TryGetValue(param.Name, out var val))
          val.ResetValue();
      }
    }

    #endregion Reset

    #region Equality / HashCode

    public static bool operator !=(ParamValueSet left, ParamValueSet right) => !(left == right);

    public static bool operator ==(ParamValueSet left, ParamValueSet right)
    {
      if (left is null) return right is null;

      return left.Equals(right);
    }

    public bool Equals(ParamValueSet other)
    {
      if (other is null) return false;

      // Equality looks only at parameter names, compared as sequences in each set's enumeration
      // order; values, converters, direction and policy are ignored.
      return Parameters.SequenceEqual(other.Parameters);
    }

    public override bool Equals(object obj) => Equals(obj as ParamValueSet);

    /// <summary>
    /// Hashes the same names in the same order with a 17/31 scheme, so sets equal under Equals hash
    /// alike.
    /// </summary>
    public override int GetHashCode() => Parameters.Aggregate(17, (hash, name) => unchecked(hash * 31 + (name?.GetHashCode() ?? 0)));

    #endregion Equality / HashCode
  }
}
