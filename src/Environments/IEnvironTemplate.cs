/*
 * Contracts for language environments: a template identified by Id, a per-code-type environ
 * managing package specs, and collections of virtual environs that can be listed, created by name
 * and deleted.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Environments
{
    public interface IEnvironTemplate : IEquatable<IEnvironTemplate>
    {
        string Id { get; }
    }

    public interface IEnviron<TCode> : IEnviron where TCode : Code
    {
        PackageSpecSet QueryPackageSpecs(TCode code);
        bool ContainsPackageSpec(TCode code, PackageSpec pkgSpec);
        bool AddPackageSpec(TCode code, PackageSpec pkgSpec);
        bool RemovePackageSpec(TCode code, PackageSpec pkgSpec);
        bool RestorePackages(TCode code, PackageSpecSet pkgSpecSet);
    }

    public interface IVirtualEnvirons : IEnvirons
    {
        IEnumerable<IEnviron> QueryEnvirons();
        IEnviron CreateEnviron(String name);
        bool DeleteEnviron(IEnviron environ);
    }

    public interface IVirtualEnvirons<TEnviron> : IVirtualEnvirons where TEnviron : IEnviron
    {
        TEnviron Default { get; }

        /// <summary>
        /// new re-declares the base members with TEnviron results, so implementers provide both the
        /// typed and the IEnviron forms.
        /// </summary>
        new IEnumerable<TEnviron> QueryEnvirons();
        new TEnviron CreateEnviron(String name);
        bool DeleteEnviron(TEnviron environ);
    }
}
