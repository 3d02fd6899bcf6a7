/*
 * Serves as the base runtime for Roslyn-compiled languages. Every package query, install and
 * removal is forwarded to NuGetEnvirons.User, so this class keeps no package state of its own.
 * Reload and Reset do nothing. Marshalling is the identity: values pass through unchanged, and no
 * list marshaller is supplied.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages.Roslyn;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

#nullable enable

namespace Rhino.Runtime.Code.Languages.Roslyn;

public abstract class RoslynRuntime : Runtime
{
  protected RoslynRuntime()
  {
  }

  public override void Reload()
  {
  }

  public override void Reset()
  {
  }

  /// <summary>
  /// Results, nulls and exceptions from NuGetEnvirons.User reach the caller unchanged, and the same
  /// holds for every package method below.
  /// </summary>
  public override bool Contains(PackageSpec pkgSpec)
  {
    return NuGetEnvirons.User.Contains(pkgSpec);
  }

  public override IPackage? QueryPackage(PackageSpec pkgSpec)
  {
    return NuGetEnvirons.User.QueryPackage(pkgSpec);
  }

  public override IEnumerable<IPackage> QueryPackages()
  {
    return NuGetEnvirons.User.QueryPackages();
  }

  public override IEnumerable<IPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs)
  {
    return NuGetEnvirons.User.AddPackages(pkgSpecs);
  }

  /// <summary>
  /// The progress reporter is passed through as given, so NuGetEnvirons.User decides when and what
  /// to report.
  /// </summary>
  public override IEnumerable<IPackage> AddPackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress)
  {
    return NuGetEnvirons.User.AddPackages(pkgSpecs, progress);
  }

  public override IPackage? AddPackage(PackageSpec pkgSpec)
  {
    return NuGetEnvirons.User.AddPackage(pkgSpec);
  }

  public override IPackage? AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress)
  {
    return NuGetEnvirons.User.AddPackage(pkgSpec, progress);
  }

  public override IEnumerable<IPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs)
  {
    return NuGetEnvirons.User.RemovePackages(pkgSpecs);
  }

  public override IEnumerable<IPackage> RemovePackages(IEnumerable<PackageSpec> pkgSpecs, IProgress<ProgressReport> progress)
  {
    return NuGetEnvirons.User.RemovePackages(pkgSpecs, progress);
  }

  public override IPackage? RemovePackage(PackageSpec pkgSpec)
  {
    return NuGetEnvirons.User.RemovePackage(pkgSpec);
  }

  public override IPackage? RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress)
  {
    return NuGetEnvirons.User.RemovePackage(pkgSpec, progress);
  }

  /// <summary>
  /// This property and CanMarshLists have no setter, initializer or constructor assignment, so they
  /// stay false unless a subclass overrides them.
  /// </summary>
  public override bool CanMarsh { get; }

  public override bool CanMarshLists { get; }

  /// <summary>
  /// The value comes back unchanged in both directions, whatever the direction argument is.
  /// </summary>
  public override object? Marsh(ConvertDirection direction, object? data)
  {
    return data;
  }

  public override IParamValueMarshaller? CreateListMarshaller()
  {
    return null;
  }

  /// <summary>
  /// The item converter is ignored; both overloads report that no list marshaller exists.
  /// </summary>
  public override IParamValueMarshaller? CreateListMarshaller(IParamValueConverter itemConverter)
  {
    return null;
  }
}
