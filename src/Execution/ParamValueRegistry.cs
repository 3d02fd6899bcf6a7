/*
 * Identifies parameter converters and keeps a registry of them. A ParamConverterIdentity pins a
 * converter to a non-empty Guid, a name and a taxonomy. The registry stores converters registered
 * on it, keyed by identity; the root instance also reports every platform's converters when
 * queried, while subsets built by the private constructor from a dictionary report only what they
 * hold. Filtering always goes through Query and then collapses entries sharing an identity to one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Execution
{
  public sealed class ParamConverterIdentity : ParamConverterSpec
  {
    public Guid Id { get; } = Guid.Empty;
    public string Name { get; }

    [DataConstructor]
    private ParamConverterIdentity() : base() { }

    public ParamConverterIdentity(Guid id, string name, string taxonomy)
      : base(taxonomy)
    {
      if (id == Guid.Empty)
        throw new ArgumentException("id can not be empty");

      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));

      Id = id;
      Name = name;

      Taxon.EnsureSpecific();
    }

    public static bool operator !=(ParamConverterIdentity left, ParamConverterIdentity right) => !(left == right);

    public static bool operator ==(ParamConverterIdentity left, ParamConverterIdentity right)
    {
      if (left is null) return right is null;

      return left.Equals(right);
    }

    public bool Equals(ParamConverterIdentity other)
    {
      if (other is null) return false;

      if (ReferenceEquals(this, other)) return true;

      return Id == other.Id &&
          Name == other.Name &&
          base.Equals(other);
    }

    public override bool Equals(object obj) => Equals(obj as ParamConverterIdentity);

    /// <summary>
    /// Hashes through the base alone, which stays consistent with Equals because equal identities
    /// also pass base.Equals.
    /// </summary>
    public override int GetHashCode() => base.GetHashCode();

    public override string ToString()
    {
      return $"{Name} ({Taxon.Id}) [{Id}]";
    }
  }

  public sealed class ParamConverterRegistry : SimpleRegistry<IParamValueConverter, ParamConverterIdentity, ParamConverterSpec, ParamConverterRegistry>
  {
    // only the root registry adds the platforms' converters; subsets hold their own copies
    private readonly bool m_withPlatforms;

    public ParamConverterRegistry() { m_withPlatforms = true; }

    private ParamConverterRegistry(IDictionary<ParamConverterIdentity, IParamValueConverter> registry) : base(registry) { }

    public override void Register(IParamValueConverter converter)
    {
      // Duplicates are checked only against converters registered here, not against platform
      // converters, so an identity a platform already supplies can still be registered.
      if (m_registry.ContainsKey(converter.Id))
        throw new AlreadyRegisteredException($"Converter with id {converter.Id} is already registered");

      m_registry[converter.Id] = converter;

      RhinoCode.Logger.Info($"Converter Registered: {converter.Id}");

      OnRegistered(converter);
    }

    public override IEnumerable<IParamValueConverter> Query()
    {
      if (m_withPlatforms)
      {
        foreach (var platform in RhinoCode.Platforms.WherePasses(PlatformSpec.Any))
        {
          foreach (var converter in platform.Converters)
          {
            yield return converter;
          }
        }
      }

      foreach (var item in m_registry.Values)
      {
        yield return item;
      }
    }

    public override ParamConverterRegistry WherePasses(ParamConverterSpec paramConverterSpec)
    {
      if (paramConverterSpec is null)
        throw new ArgumentNullException(nameof(paramConverterSpec));

      var filtered = Query()
          .Where(q => paramConverterSpec.Matches(q.Id));

      // Query yields platform converters before registered ones, so when both share an identity
      // g.Last() keeps the registered converter and drops the platform one.
      var dict = filtered.GroupBy(s => s.Id).ToDictionary(g => g.Key, g => g.Last());

      return new ParamConverterRegistry(dict);
    }

    public override ParamConverterRegistry Where(Func<IParamValueConverter, bool> filter)
    {
      if (filter is null)
        throw new ArgumentNullException(nameof(filter));

      var filtered = Query()
          .Where(q => filter(q));

      Dictionary<ParamConverterIdentity, IParamValueConverter> dict = filtered.GroupBy(s => s.Id).ToDictionary(g => g.Key, g => g.Last());

      return new ParamConverterRegistry(dict);
    }

    public override ParamConverterRegistry OfType<T>()
    {
      var filtered = Query()
          .Where(q => q is T);

      var dict = filtered.GroupBy(s => s.Id).ToDictionary(g => g.Key, g => g.Last());

      return new ParamConverterRegistry(dict);
    }

    public ParamConverterRegistry OfAnyPlaform() => OfPlaform(PlatformSpec.Any);

    public ParamConverterRegistry OfPlaform(PlatformSpec platformSpec)
    {
      // Starts from a copy of the registered converters and adds each matching platform's
      // converters only for identities not already present, so registered entries win here too.
      var subset = new ParamConverterRegistry(m_registry.Values.ToDictionary(s => s.Id));

      foreach (var platform in RhinoCode.Platforms.WherePasses(platformSpec))
      {
        foreach (var converter in platform.Converters)
        {
          if (!subset.m_registry.ContainsKey(converter.Id))
            subset.m_registry[converter.Id] = converter;
        }
      }

      return subset;
    }

    public bool TryGetConverter(Guid id, out IParamValueConverter converter)
    {
      converter = null;

      // Matches on the Guid alone and returns the first hit, which for the root registry means a
      // platform converter is found before a registered one with the same Guid.
      foreach (var item in Query())
      {
        if (item.Id.Id != id)
          continue;

        converter = item;

        return true;
      }

      return false;
    }

    public bool TryGetConverter(ParamConverterIdentity id, out IParamValueConverter converter)
    {
      converter = null;

      // Looks only through every platform's converters, not those registered on this instance, and
      // compares with the identity's == operator, that is Id, Name and the base spec.
      foreach (var platform in RhinoCode.Platforms.Query())
      {
        foreach (var item in platform.Converters)
        {
          if (item.Id != id)
            continue;

          converter = item;
          return true;
        }
      }

      return false;
    }
  }
}
