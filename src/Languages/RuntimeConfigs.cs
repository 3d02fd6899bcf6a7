/*
 * Generic serializable container that pairs one runtime info object with a set of package infos,
 * stored under the "runtime" and "packages" keys.
 */
using Rhino.Runtime.Code.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
  public class RuntimeConfigs<TRuntimeInfo, TPackageInfo> : ISerializable
    where TRuntimeInfo : ISerializable, new()
    where TPackageInfo : ISerializable
  {
    public TRuntimeInfo RuntimeInfo { get; protected set; } = new TRuntimeInfo();
    public ICollection<TPackageInfo> Packages { get; protected set; } = new HashSet<TPackageInfo>();

    /// <inheritdoc/>
    [DataConstructor]
    public RuntimeConfigs()
    { }

    /// <inheritdoc/>
    public virtual void Read(IReader reader)
    {
      RuntimeInfo = reader.Read<TRuntimeInfo>("runtime");

      // Packages are written only when the set is non-empty and read only when the array is
      // present. A config saved with no packages therefore leaves the existing Packages set
      // untouched on Read.
      if (reader.TryReadArray("packages", out TPackageInfo[] pkgInfos))
      {
        Packages = new HashSet<TPackageInfo>(pkgInfos);
      }
    }

    /// <inheritdoc/>
    public virtual void Write(IWriter writer)
    {
      writer.Write("runtime", RuntimeInfo);

      if (Packages.Any())
      {
        writer.WriteArray("packages", Packages);
      }
    }
  }
}
