/*
 * Declares a package's identity, version, architecture and descriptive metadata, and
 * IPackageEnviron, the package operations shared by single environs and by environ collections.
 * Packages are named by PackageSpec, and each add or remove comes in a single and a multiple form,
 * each with an optional progress reporter.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Environments
{
    public interface IPackage
    {
        string Id { get; }
        PackageVersion Version { get; }
        TargetArchitecture Architecture { get; }

        string Title { get; }
        string Description { get; }

        string Authors { get; }
        string License { get; }
        string Copyright { get; }
        string Tags { get; }
    }

    public interface IPackageEnviron
    {
        /// <summary>
        /// Contains and the Query methods read packages; the Add and Remove methods change the
        /// environment.
        /// </summary>
        bool Contains(PackageSpec pkgSpec);

        IPackage QueryPackage(PackageSpec pkgSpec);
        IEnumerable<IPackage> QueryPackages();

        IEnumerable<IPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs);
        IEnumerable<IPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress);

        IPackage AddPackage(PackageSpec pkgSpec);
        IPackage AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress);

        IEnumerable<IPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs);
        IEnumerable<IPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress);

        IPackage RemovePackage(PackageSpec pkgSpec);
        IPackage RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress);
    }
}
