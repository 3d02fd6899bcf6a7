/*
 * Holds registered platforms keyed by identity and fans calls out to them. Filtering methods
 * return a new registry over the matching platforms and leave this one unchanged. Output, pause
 * and resume calls go to each platform in turn. References, compile guards, converters and storage
 * filters are concatenated lazily from all platforms. Converter lookup by id is delegated to the
 * global RhinoCode.ParamConverters registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Platform
{
  public sealed class PlatformRegistry
    : SimpleRegistryVersioned<IPlatform, PlatformIdentity, PlatformSpec, PlatformRegistry>
  {
    public PlatformRegistry() { }

    private PlatformRegistry(IDictionary<PlatformIdentity, IPlatform> registry) : base(registry) { }

    /// <summary>
    /// A second platform with an already registered Id is ignored if it has the same runtime type.
    /// Only the first registration is logged and raises OnRegistered. A different type under that
    /// Id throws AlreadyRegisteredException.
    /// </summary>
    public override void Register(IPlatform platform)
    {
      if (!m_registry.TryGetValue(platform.Id, out var existing))
      {
        m_registry[platform.Id] = platform;
        RhinoCode.Logger.Info($"Platform Registered: {platform.Id}");
        OnRegistered(platform);
        return;
      }

      if (platform.GetType() != existing.GetType())
        throw new AlreadyRegisteredException($"Platform with id {platform.Id} is already registered");
    }

    public override PlatformRegistry WherePasses(PlatformSpec query)
    {
      if (query == null) throw new ArgumentNullException(nameof(query));

      // ToDictionary keyed by Id meets no duplicates here, because the values already come from a
      // dictionary keyed by Id.
      return new PlatformRegistry(
        m_registry.Values
          .Where(p => query.Matches(p.Id))
          .ToDictionary(s => s.Id)
      );
    }

    public override PlatformRegistry Where(Func<IPlatform, bool> filter)
    {
      if (filter == null) throw new ArgumentNullException(nameof(filter));

      return new PlatformRegistry(
        m_registry.Values
          .Where(p => filter(p))
          .ToDictionary(s => s.Id)
      );
    }

    /// <summary>
    /// Keeps platforms whose runtime type is T or derives from it. For example,
    /// OfType&lt;IPlatform&gt;() keeps all of them.
    /// </summary>
    public override PlatformRegistry OfType<T>()
    {
      return new PlatformRegistry(
        m_registry.Values
          .Where(p => p is T)
          .ToDictionary(s => s.Id)
      );
    }

    public bool TryGetAssemblyPath(string name, out string path)
    {
      path = null;

      foreach (var platform in m_registry.Values)
      {
        // The first platform reporting success wins. When several know the name, the result
        // depends on the registry's enumeration order.
        if (!platform.TryGetAssemblyPath(name, out path))
          continue;

        return true;
      }

      return false;
    }

    public void Write(string text)
    {
      foreach (var platform in m_registry.Values)
        platform.Write(text);
    }

    public void WriteLine(string text)
    {
      foreach (var platform in m_registry.Values)
        platform.WriteLine(text);
    }

    public void WriteError(string text)
    {
      foreach (var platform in m_registry.Values)
        platform.WriteError(text);
    }

    public void Pause(PauseContext context)
    {
      foreach (var platform in m_registry.Values)
        platform.Pause(context);
    }

    public void Resume()
    {
      foreach (var platform in m_registry.Values)
        platform.Resume();
    }

    /// <summary>
    /// Lazy iterator: the registry is read when the caller enumerates, not when this method is
    /// called.
    /// </summary>
    public IEnumerable<CompileReference> GetReferences()
    {
      foreach (var platform in m_registry.Values)
      {
        foreach (var reference in platform.References)
          yield return reference;
      }
    }

    public IEnumerable<CompileReference> GetReferences(PlatformSpec platformSpec)
    {
      // The spec filter goes through WherePasses. Because this is an iterator, a null spec throws
      // ArgumentNullException only once enumeration starts.
      foreach (var platform in WherePasses(platformSpec))
      {
        foreach (var reference in platform.References)
          yield return reference;
      }
    }

    public IEnumerable<CompileGuard> GetCompileGuards(BuildKind buildKind)
    {
      foreach (var platform in m_registry.Values)
      {
        foreach (var guard in platform.GetCompileGuards(buildKind))
          yield return guard;
      }
    }

    public IEnumerable<CompileGuard> GetCompileGuards(PlatformSpec platformSpec, BuildKind buildKind)
    {
      foreach (var platform in WherePasses(platformSpec))
      {
        foreach (var guard in platform.GetCompileGuards(buildKind))
          yield return guard;
      }
    }

    public IEnumerable<IParamValueConverter> Converters
    {
      get
      {
        foreach (var platform in m_registry.Values)
        {
          foreach (var converter in platform.Converters)
            yield return converter;
        }
      }
    }

    public IEnumerable<IStorageExtensionFilter> StorageFilters
    {
      get
      {
        foreach (var platform in m_registry.Values)
        {
          foreach (var extFilter in platform.ReferenceFilters)
            yield return extFilter;
        }
      }
    }

    /// <summary>
    /// Does not consult the registered platforms; it looks the converter up in
    /// RhinoCode.ParamConverters.
    /// </summary>
    public bool TryGetConverter(Guid id, out IParamValueConverter converter)
    {
      return RhinoCode.ParamConverters.TryGetConverter(id, out converter);
    }

    public bool TryGetConverter(ParamConverterIdentity id, out IParamValueConverter converter)
    {
      return RhinoCode.ParamConverters.TryGetConverter(id, out converter);
    }

    public bool IsAssemblyFile(string path) =>
      IsAssemblyFile(PlatformSpec.Any, path);

    public bool IsAssemblyFile(PlatformSpec platformSpec, string path)
    {
      foreach (var platform in WherePasses(platformSpec))
      {
        foreach (var filter in platform.ReferenceFilters)
        {
          foreach (var ext in filter.Extensions)
          {
            // Extensions are compared as a dot-prefixed suffix, ignoring case. An extension dll
            // matches Lib.DLL but not Lib.dllx or a path that only contains dll.
            if (path.EndsWith("." + ext, StringComparison.InvariantCultureIgnoreCase))
              return true;
          }
        }
      }

      return false;
    }
  }
}
