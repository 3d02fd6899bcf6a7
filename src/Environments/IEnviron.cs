/*
 * Declares package environments. An IEnviron has an id, a location and events for packages being
 * added or removed. IEnvirons manages a set of environs: a shared one, lookup by id, creation and
 * deletion, search paths and package-spec queries. The generic IEnvirons re-declares the base
 * members with TEnviron-typed results. Code resolves its own environ through OfIdentity.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Environments
{
    public delegate void EnvironEventHandler<TEventArgs>(IEnviron environ, TEventArgs args)
        where TEventArgs : EventArgs;

    /// <summary>
    /// A code specifier that pairs a code with package specs, giving package spec entries.
    /// </summary>
    public interface ICodePackageSpecifier : ICodeSpecifier<PackageSpecifierResult>, ICodeSpecifier
    {
        IEnumerable<PackageSpecEntry> GetPackageSpecEntries(ICode code, IEnumerable<PackageSpec> packageSpecs);
    }

    public interface IEnviron : IPackageEnviron
    {
        string Id { get; }
        string Location { get; }

        event EnvironEventHandler<PackagesEventArgs> PackagesAdded;
        event EnvironEventHandler<PackagesEventArgs> PackagesRemoved;
    }

    public interface IEnvirons : IPackageEnviron
    {
        string Id { get; }

        IEnviron Shared { get; }

        IEnumerable<IEnviron> QueryEnvirons();

        IEnviron OfIdentity(string environId);

        IEnviron CreateEnviron(string environId);
        IEnviron CreateEnviron(string environId, string location);

        bool DeleteEnviron(IEnviron environ);

        IEnumerable<string> SearchPaths { get; }
        void SetSearchPaths(IEnumerable<string> paths);

        IEnumerable<PackageSpec> QueryPackageSpecs(string text);
    }

    public interface IEnvirons<TEnviron> : IEnvirons, IPackageEnviron
        where TEnviron : IEnviron
    {
        /// <summary>
        /// The new members hide the base ones with typed results; callers that hold an IEnvirons
        /// still get the base versions.
        /// </summary>
        new TEnviron Shared { get; }

        new IEnumerable<TEnviron> QueryEnvirons();

        new TEnviron CreateEnviron(string id);
        new TEnviron CreateEnviron(string id, string location);

        /// <summary>
        /// This is an overload rather than a hiding member, because its parameter type differs.
        /// </summary>
        bool DeleteEnviron(TEnviron environ);
    }
}
