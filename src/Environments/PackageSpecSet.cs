/*
 * A set of package specs with duplicates removed by spec equality. It is enumerated as a read-only
 * collection and compared with other sets through a signature hash built from the specs' text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using Rhino.Runtime.Code.Inspection;

namespace Rhino.Runtime.Code.Environments
{
  public class PackageSpecSet : IReadOnlyCollection<PackageSpec>, IEquatable<PackageSpecSet>
  {
    /// <summary>
    /// A single MD5 instance is shared by all sets and is not thread-safe, so the signature locks
    /// on it while hashing.
    /// </summary>
    static readonly HashAlgorithm s_hasher = MD5.Create();
    protected readonly HashSet<PackageSpec> m_pkgSpecs;

    public PackageSpecSet(IEnumerable<PackageSpec> pkgSpecs) => m_pkgSpecs = pkgSpecs.ToHashSet();

    /// Allows inspection of the package specs.
    public IEnumerable<PackageSpec> GetInspectedPackageSpecs()
    {
      var res = new List<PackageSpec>();
      foreach (var spec in m_pkgSpecs)
      {
        var pkgSpec = spec;
        // With no inspectors registered, the null-conditional result is null, so the spec is kept.
        // A false result drops the spec; any other result keeps the spec, which the inspector may
        // have replaced.
        if (Inspector.Inspectors?.InspectPackage(spec, out pkgSpec) != false)
          res.Add(pkgSpec);
      }
      return res.ToHashSet();
    }

    public string Signature
    {
      get
      {
        // An empty set has an empty signature.
        if (m_pkgSpecs.Count == 0)
          return string.Empty;

        var registryStr = new StringBuilder();
        // The specs' texts are joined without any separator, in the hash set's enumeration order.
        foreach (var spec in m_pkgSpecs)
          registryStr.Append(spec.ToString());

        lock (s_hasher)
          return BitConverter.ToString(s_hasher.ComputeHash(Encoding.UTF8.GetBytes(registryStr.ToString()))).Replace("-", string.Empty);
      }
    }

    #region IReadOnlyCollection

    public int Count => m_pkgSpecs.Count;


    public bool Contains(PackageSpec item) => m_pkgSpecs.Contains(item);

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    public IEnumerator<PackageSpec> GetEnumerator() => m_pkgSpecs.GetEnumerator();

    #endregion

    #region IEquatable

    public bool Equals(PackageSpecSet other)
    {
      if (other == null)
        return false;

      // Two sets are equal when their signatures are equal, not by comparing them member by
      // member.
      return Signature.Equals(other.Signature);
    }

    public override bool Equals(object obj) => Equals(obj as PackageSpecSet);

    public override int GetHashCode() => Signature.GetHashCode();

    #endregion
  }
}
