using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents the foundational class for runtime environments within the framework.
  /// <para>Extend this class to create a runtime environment for execution that all resources except <see cref="IPackage"/>.</para>
  /// </summary>
  public abstract class Runtime : IRuntime, IPackageEnviron
  {
    /// <summary>
    /// Contains the process synchronization mutex object for <see cref="Runtime"/> access by id.
    /// <para>This is used to ensure exclusive access to a shared resources by <see cref="Runtime"/> implementations.</para>
    /// </summary>
    protected class Access
    {
      private readonly string _id;
      private readonly Mutex _mutex;
      private Access(string id)
      {
        _id = id;
        _mutex = new Mutex(false, $"Global\\{_id}");
      }

      public void Wait()
      {
        RhinoCode.Logger.Debug($"Waiting for access to runtime cache \"{_id}\"");
        _mutex.WaitOne();
        RhinoCode.Logger.Debug($"Acquired access to runtime cache \"{_id}\"");
      }
      public void Release()
      {
        _mutex?.ReleaseMutex();
        _mutex?.Dispose();
        RhinoCode.Logger.Debug($"Released access to runtime cache \"{_id}\"");
      }

      public static Task<TResult> RunAsync<TResult>(string id, Func<Access, TResult> task)
      {
        var access = new Access(id);
        return Task.Run(() => task(access));
      }
      public static Task RunAsync(string id, Action<Access> task)
      {
        var access = new Access(id);
        return Task.Run(() => task(access));
      }

      public static TResult Run<TResult>(string id, Func<Access, TResult> task)
      {
        var access = new Access(id);
        return task(access);
      }
      public static void Run(string id, Action<Access> task)
      {
        var access = new Access(id);
        task(access);
      }
    }

    /// <inheritdoc/>
    public abstract CultureInfo CurrentCulture { get; set; }

    /// <summary>
    /// Gets the collection of code language compilation references.
    /// </summary>
    public ICollection<CompileReference> References { get; protected set; } = new HashSet<CompileReference>();

    /// <summary>
    /// Adds <see cref="RuntimePackage"/>.
    /// <para>
    /// This is for Rhino.Code native use only.
    /// Extenders should use <see cref="Rhino.Runtime.Code.Environments.Environment.AddPackages(System.Collections.Generic.IEnumerable{PackageSpec})"/>.
    /// </para>
    /// </summary>
    /// <param name="package">The native package to add.</param>
    /// <returns>The id of the added runtime package .</returns>
    public abstract string AddPackage(RuntimePackage package);

    /// <summary>
    /// Implementations provide logic to reload existing objects within the runtime.
    /// </summary>
    public abstract void Reload();

    /// <summary>
    /// Implementations provide logic to reset existing objects within the runtime to a blank state.
    /// </summary>
    public abstract void Reset();

    /// <summary>
    /// Implementations provide logic to get all the generated executing assemblies for a runtime.
    /// </summary>
    public abstract IEnumerable<Assembly> GetGeneratedAssemblies();

    /// <summary>
    /// Implementations provide logic to query a package by specification.
    /// </summary>
    /// <param name="pkgSpec">The <see cref="PackageSpec"/> </param>
    /// <returns><see langword="true"/> if a package matching the argued <see cref="PackageSpec"/> exists; otherwise, <see langword="false"/>.</returns>
    public abstract bool Contains(PackageSpec pkgSpec);
    /// <summary>
    /// Implementations provide logic to query a package by specification.
    /// </summary>
    /// <param name="pkgSpec">The <see cref="PackageSpec"/> </param>
    /// <returns>The <see cref="IPackage"/> matching the argued <see cref="PackageSpec"/>.</returns>
    public abstract IPackage QueryPackage(PackageSpec pkgSpec);
    /// <summary>
    /// Implementations provide logic to query all packages.
    /// </summary>
    /// <returns>The <see cref="IPackage"/> matching the argued <see cref="PackageSpec"/> .</returns>
    public abstract IEnumerable<IPackage> QueryPackages();
    public abstract IEnumerable<IPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs);
    public abstract IEnumerable<IPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress);
    public abstract IPackage AddPackage(PackageSpec pkgSpec);
    public abstract IPackage AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress);
    public abstract IEnumerable<IPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs);
    public abstract IEnumerable<IPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress);
    public abstract IPackage RemovePackage(PackageSpec pkgSpec);
    public abstract IPackage RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress);

    public abstract bool CanMarsh { get; }
    public abstract bool CanMarshLists { get; }
    public abstract object Marsh(ConvertDirection direction, object data);
    public abstract IParamValueMarshaller CreateListMarshaller();
    public abstract IParamValueMarshaller CreateListMarshaller(IParamValueConverter itemConverter);
  }
}
