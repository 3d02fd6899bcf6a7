using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Environments
{
  #region Environs

  /// <summary>
  /// Represents a concrete practical environment set class
  /// </summary>
  /// <typeparam name="TEnviron">Environ type</typeparam>
  /// <typeparam name="TPackage">Package type</typeparam>
  public abstract class Environs<TEnviron, TPackage> : IEnvirons<TEnviron>
    where TEnviron : Environ<TPackage>
    where TPackage : IPackage // Interface to allow abstraction and encapsulation at a higher level
  {
    #region Fields

    protected List<string> m_searchPaths = new List<string>();

    #endregion Fields

    #region IEnvirons imp

    public abstract string Id { get; }

    public abstract TEnviron Shared { get; }

    IEnviron IEnvirons.Shared => Shared;

    public abstract TEnviron CreateEnviron(string id);

    IEnviron IEnvirons.CreateEnviron(string id) =>
      CreateEnviron(id);

    public abstract TEnviron CreateEnviron(string id, string location);

    IEnviron IEnvirons.CreateEnviron(string id, string location) =>
      CreateEnviron(id, location);

    public abstract bool DeleteEnviron(TEnviron environ);

    bool IEnvirons.DeleteEnviron(IEnviron environ)
    {
      if (environ is TEnviron typedEnviron)
        return DeleteEnviron(typedEnviron);

      throw new ArgumentException($"{nameof(environ)} is not of type {typeof(TEnviron)}");
    }

    public abstract IEnumerable<PackageSpec> QueryPackageSpecs(string text);

    IEnumerable<IEnviron> IEnvirons.QueryEnvirons() =>
      QueryEnvirons().Cast<IEnviron>();

    public virtual IEnumerable<TEnviron> QueryEnvirons()
    {
      return new TEnviron[] { Shared };
    }

    IEnviron IEnvirons.OfIdentity(string id) => OfIdentity(id);

    public virtual TEnviron OfIdentity(string id)
    {
      if (string.IsNullOrWhiteSpace(id))
        return Shared;

      return null;
    }

    // HigherEnviron

    public IEnumerable<string> SearchPaths => m_searchPaths;

    public virtual void SetSearchPaths(IEnumerable<string> paths)
    {
      if (paths == null)
        throw new ArgumentNullException(nameof(paths));

      m_searchPaths = new List<string>();
      foreach (var path in paths)
        if (!m_searchPaths.Contains(path))
          m_searchPaths.Add(path);
    }

    #endregion IEnvirons imp

    #region IHigherEnviron imp

    public bool Contains(PackageSpec pkgSpec) => Shared.Contains(pkgSpec);

    IPackage IPackageEnviron.QueryPackage(PackageSpec pkgSpec) => QueryPackage(pkgSpec);

    public TPackage QueryPackage(PackageSpec pkgSpec) => Shared.QueryPackage(pkgSpec);

    IEnumerable<IPackage> IPackageEnviron.QueryPackages() { foreach (var h in QueryPackages()) yield return h; }

    public IEnumerable<TPackage> QueryPackages() => Shared.QueryPackages();

    IEnumerable<IPackage> IPackageEnviron.AddPackages(IEnumerable<PackageSpec> pkgSpecs) =>
      (IEnumerable<IPackage>)AddPackages(pkgSpecs);

    public IEnumerable<TPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs) =>
      Shared.AddPackages(pkgSpecs);

    IEnumerable<IPackage> IPackageEnviron.AddPackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress) =>
      (IEnumerable<IPackage>)AddPackages(pkgSpecs, progress);

    public IEnumerable<TPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress) =>
      Shared.AddPackages(pkgSpecs, progress);

    IPackage IPackageEnviron.AddPackage(PackageSpec pkgSpec) => AddPackage(pkgSpec);

    public TPackage AddPackage(PackageSpec pkgSpec) => Shared.AddPackage(pkgSpec);

    IPackage IPackageEnviron.AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress) =>
      AddPackage(pkgSpec, progress);

    public TPackage AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress) =>
      Shared.AddPackage(pkgSpec, progress);

    IEnumerable<IPackage> IPackageEnviron.RemovePackages(IEnumerable<PackageSpec> pkgSpecs) =>
      (IEnumerable<IPackage>)RemovePackages(pkgSpecs);

    public IEnumerable<TPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs) =>
      Shared.RemovePackages(pkgSpecs);

    IEnumerable<IPackage> IPackageEnviron.RemovePackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress) =>
      (IEnumerable<IPackage>)RemovePackages(pkgSpecs, progress);

    public IEnumerable<TPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress) =>
      Shared.RemovePackages(pkgSpecs, progress);

    IPackage IPackageEnviron.RemovePackage(PackageSpec pkgSpec) => RemovePackage(pkgSpec);

    public TPackage RemovePackage(PackageSpec pkgSpec) => Shared.RemovePackage(pkgSpec);

    IPackage IPackageEnviron.RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress) =>
      RemovePackage(pkgSpec, progress);

    public TPackage RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress) =>
      Shared.RemovePackage(pkgSpec, progress);

    #endregion IHigherEnviron imp
  }
  #endregion Environs

  #region Environ
  /// <summary>
  /// Represents a concrete package environ
  /// </summary>
  /// <typeparam name="TPackage">Concrete implementation of a package</typeparam>
  public abstract class Environ<TPackage> : IEnviron
    where TPackage : IPackage // Interface to allow abstraction and encapsulation at a higher level
  {
    /// <summary>
    /// Unique key for this Environ
    /// </summary>
    public abstract string Id { get; }

    /// <summary>
    /// Root location of this Environ
    /// </summary>
    public abstract string Location { get; }

    /// <summary>
    /// Event raised when package(s) have been successfully added to the package environ
    /// </summary>
    public abstract event EnvironEventHandler<PackagesEventArgs> PackagesAdded;

    /// <summary>
    /// Event raised when package(s) have been successfully removed from the package environ
    /// </summary>
    public abstract event EnvironEventHandler<PackagesEventArgs> PackagesRemoved;

    /// <summary>
    /// Determines if a package is installed or registered in an environ
    /// </summary>
    /// <param name="pkgSpec"></param>
    public abstract bool Contains(PackageSpec pkgSpec);

    IPackage IPackageEnviron.QueryPackage(PackageSpec pkgSpec) => QueryPackage(pkgSpec);

    /// <summary>
    /// Query for specific pacakge inside an environ
    /// </summary>
    /// <param name="pkgSpec"></param>
    public abstract TPackage QueryPackage(PackageSpec pkgSpec);

    IEnumerable<IPackage> IPackageEnviron.QueryPackages() => (IEnumerable<IPackage>)QueryPackages();

    /// <summary>
    /// Query for all packages inside an environ
    /// </summary>
    public abstract IEnumerable<TPackage> QueryPackages();

    IEnumerable<IPackage> IPackageEnviron.AddPackages(IEnumerable<PackageSpec> pkgSpecs) => (IEnumerable<IPackage>)AddPackages(pkgSpecs);

    /// <summary>
    /// Add multiple package(s) to this package environ.
    /// A concreted impelemtnation may choose to halt at the first error encounterd.
    /// Lifetime of imported package is tied to this environ
    /// </summary>
    /// <param name="pkgSpec"></param>
    public virtual IEnumerable<TPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs)
    {
      var added = new HashSet<TPackage>();
      foreach (var pkgSpec in pkgSpecs)
        added.Add(AddPackage(pkgSpec));

      return added;
    }

    IEnumerable<IPackage> IPackageEnviron.AddPackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress) =>
      (IEnumerable<IPackage>)AddPackages(pkgSpecs, progress);

    /// <summary>
    /// Add multiple package(s) to this package environ and reports progress
    /// A concreted impelemtnation may choose to halt at the first error encounterd.
    /// Lifetime of imported package is tied to this environ
    /// </summary>
    /// <param name="pkgSpec"></param>
    public virtual IEnumerable<TPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress)
    {
      var added = new HashSet<TPackage>();
      foreach (var pkgSpec in pkgSpecs)
        added.Add(AddPackage(pkgSpec, progress));

      return added;
    }

    IPackage IPackageEnviron.AddPackage(PackageSpec pkgSpec) => AddPackage(pkgSpec);

    /// <summary>
    /// Add the package to this package environ.
    /// Lifetime of imported package is tied to this environ
    /// </summary>
    /// <param name="pkgSpec"></param>
    public abstract TPackage AddPackage(PackageSpec pkgSpec);

    IPackage IPackageEnviron.AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress) => AddPackage(pkgSpec, progress);

    /// <summary>
    /// Add the package to this package environ and report progress
    /// Lifetime of imported package is tied to this environ
    /// </summary>
    /// <param name="pkgSpec"></param>
    public abstract TPackage AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress);

    IEnumerable<IPackage> IPackageEnviron.RemovePackages(IEnumerable<PackageSpec> pkgSpecs) => (IEnumerable<IPackage>)RemovePackages(pkgSpecs);

    /// <summary>
    /// Remove multiple package(s) from this environ.
    /// A concreted impelemtnation may choose to halt at the first error encounterd.
    /// </summary>
    /// <param name="pkgSpec"></param>
    public virtual IEnumerable<TPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs)
    {
      var removed = new HashSet<TPackage>();
      foreach (var pkgSpec in pkgSpecs)
        removed.Add(RemovePackage(pkgSpec));

      return removed;
    }

    IEnumerable<IPackage> IPackageEnviron.RemovePackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress) =>
      (IEnumerable<IPackage>)RemovePackages(pkgSpecs, progress);

    /// <summary>
    /// Remove multiple package(s) from this environ and reports progress
    /// A concreted impelemtnation may choose to halt at the first error encounterd.
    /// </summary>
    /// <param name="pkgSpec"></param>
    public virtual IEnumerable<TPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress)
    {
      var removed = new HashSet<TPackage>();
      foreach (var pkgSpec in pkgSpecs)
        removed.Add(RemovePackage(pkgSpec, progress));

      return removed;
    }

    IPackage IPackageEnviron.RemovePackage(PackageSpec pkgSpec) => RemovePackage(pkgSpec);

    /// <summary>
    /// Remove the package from this environ
    /// </summary>
    /// <param name="pkgSpec"></param>
    public abstract TPackage RemovePackage(PackageSpec pkgSpec);

    IPackage IPackageEnviron.RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress) => RemovePackage(pkgSpec, progress);

    /// <summary>
    /// Remove the package from this environ and reports progress
    /// </summary>
    /// <param name="pkgSpec"></param>
    public abstract TPackage RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress);

    /// <summary>
    /// Add an nuget package
    /// </summary>
    /// <param name="pkgSpec"></param>
    /// <param name="package"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    protected bool TryAddNuGetPackage(PackageSpec pkgSpec, out NuGetPackage package, IProgress<ProgressReport> progress = null)
    {
      package = null;

      if (pkgSpec is NuGetPackageSpec nugetSpec)
      {
        if (progress == null)
          package = NuGetEnvirons.User.AddPackage(nugetSpec);
        else
          package = NuGetEnvirons.User.AddPackage(nugetSpec, progress);

        return true;
      }

      return false;
    }

    /// <summary>
    /// Remove a nuget package
    /// </summary>
    /// <param name="pkgSpec"></param>
    /// <param name="package"></param>
    /// <param name="progress"></param>
    /// <returns></returns>
    protected bool TryRemoveNuGetPackage(PackageSpec pkgSpec, out NuGetPackage package, IProgress<ProgressReport> progress = null)
    {
      package = null;

      if (pkgSpec is NuGetPackageSpec nugetSpec)
      {
        if (progress == null)
          package = NuGetEnvirons.User.RemovePackage(nugetSpec);
        else
          package = NuGetEnvirons.User.RemovePackage(nugetSpec, progress);

        return true;
      }

      return false;
    }

    #region Equality Members

    public override string ToString() =>
      $"\"{Id}\" @ {Location}";

    public bool Equals(IEnviron other) => other is null ? false : string.Equals(Id, other.Id, StringComparison.Ordinal);

    public override bool Equals(object obj) => Equals(obj as IEnviron);

    public override int GetHashCode() => Id.GetHashCode();

    public static bool operator ==(Environ<TPackage> left, IEnviron right) =>
      left is null ? right is null : left.Equals(right);

    public static bool operator !=(Environ<TPackage> left, IEnviron right) =>
      !(left == right);

    #endregion Equality Memebers
  }
  #endregion Environ
}
