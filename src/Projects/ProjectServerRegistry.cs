using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Projects {
  /// <summary>
  /// Base class providing Project Servers and helpers methods to easily
  /// locate, construct and parse Locations using the  Project Severs. A
  /// default implemetation exists to locate Active Servers, as well as
  /// extensions to cast to specific Server types.
  /// </summary>
  public sealed class ProjectServerRegistry : SimpleRegistry<
    IProjectServer, ProjectServerIdentity, ProjectServerSpec, ProjectServerRegistry>
  {
    /// <summary>
    /// Initializes the registry with nothing in it.
    /// </summary>
    public ProjectServerRegistry() : base() { }

    /// <summary>
    /// Initializes the registry with the given Dictinoary as its source.
    /// </summary>
    private ProjectServerRegistry(IDictionary<ProjectServerIdentity, IProjectServer> registry)
      : base(registry) { }

    /// <summary>
    /// Registers the given site with the registry. This is conditionally added
    /// if, and only if it does not already exist, upon which the extistance of
    /// the storage site is reported. If an ID exists and conflicts, it will be thrown.
    /// </summary>
    public override void Register(IProjectServer storageSite) {
      IProjectServer match;
      if (m_registry.TryGetValue(storageSite.Id, out match)) {
        if (storageSite.GetType() != match.GetType()) {
          throw new AlreadyRegisteredException(
            string.Format("Storage Site with id {0} is already registered", storageSite.Id));
        }
      }
      else {
        m_registry[storageSite.Id] = storageSite;
        RhinoCode.Logger.Info(string.Format("Storage Site Registered: {0}", storageSite.Id));
        OnRegistered(storageSite);
      }
    }

    /// <summary>
    /// Returns a collection of Code Libraries from the Registry whose their specifications
    /// match the given matching conditions.
    /// </summary>
    public override ProjectServerRegistry WherePasses(ProjectServerSpec siteSpec) {
      if (siteSpec == null) { throw new ArgumentNullException("siteSpec"); }

      return new ProjectServerRegistry(m_registry.Values
        .Where(s => siteSpec.Matches(s.Id))
        .ToDictionary(s => s.Id));
    }

    /// <summary>
    /// Returns a collection of CodeLibraries from the Registry whose their specifications
    /// match the given matching conditions.
    /// </summary>
    public override ProjectServerRegistry Where(Func<IProjectServer, bool> filter) {
      if (filter == null) { throw new ArgumentNullException("filter"); }

      return new ProjectServerRegistry(m_registry.Values
        .Where(s => filter(s))
        .ToDictionary(s => s.Id));
    }

    /// <summary>
    /// Returns a CodeLibrary of the given type from the Registry.
    /// </summary>
    public override ProjectServerRegistry OfType<T>() {
      return new ProjectServerRegistry(m_registry.Values
        .Where(s => s is T)
        .ToDictionary(s => s.Id));
    }

    /// <summary>
    /// Returns a ICodeLibraryServer whose file filter passes the given uri, regardless of the
    /// kind of language supported, etc....
    /// </summary>
    public ProjectServerRegistry WhereReads(Uri uri) {
      if (uri == null) { throw new ArgumentNullException("uri"); }

      return new ProjectServerRegistry(m_registry.Values
        .Where(p => p.StorageFilters.OfType<IStorageExtensionFilter>().Any(sf => sf.Matches(uri)))
        .ToDictionary(s => s.Id));
    }

    /// <summary>
    /// Returns a ICodeLibraryServer whose file filter passes the given storage, regardless of the
    /// kind of language supported, etc....
    /// </summary>
    public ProjectServerRegistry WhereReads(IStorage storage) {
      if (storage == null) { throw new ArgumentNullException("storage"); }

      return new ProjectServerRegistry(m_registry.Values
        .Where(p => p.StorageFilters.Any(sf => sf.Matches(storage)))
        .ToDictionary(s => s.Id));
    }

    /// <summary>
    /// Returns true if the current registry has a server on it that matches the storage
    /// schema. This replicates a lot of the logic in the WhereReads, but is not as strict,
    /// and expects that was tried before in a greedy format.
    /// </summary>
    public bool HasServerFor(Uri uri) {
      return m_registry.Values.Any(
        p => p.StorageFilters
          .OfType<IStorageExtensionFilter>().Any(sf => sf.Matches(uri)));
    }

    /// <summary>
    /// Returns true if the current registry has a server on it that matches the storage
    /// type. This replicates a lot of the logic in the WhereReads, but is not as strict,
    /// and expects that was tried before in a greedy format.
    /// </summary>
    public bool HasServerFor(IStorage storage) {
      return m_registry.Values.Any(
        p => p.StorageFilters.Any(sf => sf.Matches(storage)));
    }

    /// <summary>
    /// Compiles all of the default CompileParameters for compiling any code against
    /// all matching servers in this registry.
    /// </summary>
    public IEnumerable<Param> GetArguments(Languages.LanguageSpec languageSpec) {
      foreach (var server in Query()) {
        foreach (var param in server.GetArguments(languageSpec)) { yield return param; }
      }
    }

    public IEnumerable<Param> GetArguments(IProject project, Code code) {
      foreach (var server in Query()) {
        foreach (var param in server.GetArguments(project, code)) { yield return param; }
      }
    }

    public IEnumerable<Param> GetArguments(
      ProjectServerSpec siteSpec, Languages.LanguageSpec languageSpec)
    {
      foreach (var server in WherePasses(siteSpec)) {
        foreach (var param in server.GetArguments(languageSpec)) { yield return param; }
      }
    }

    public IEnumerable<Param> GetArguments(
      ProjectServerSpec siteSpec, IProject project, Code code)
    {
      foreach (var server in WherePasses(siteSpec)) {
        foreach (var param in server.GetArguments(project, code)) { yield return param; }
      }
    }

    public bool TryPrepareContext(
      Languages.LanguageSpec languageSpec, Execution.RunContext context)
    {
      var result = true;
      foreach (var server in Query()) {
        result &= server.TryPrepareContext(languageSpec, context);
      }
      return result;
    }

    public bool TryPrepareContext(
      Languages.LanguageSpec languageSpec, out Execution.RunContext context)
    {
      var result = true;
      context = new Execution.RunContext(false, false); //for eventual compilation.
      foreach (var server in Query()) {
        result &= server.TryPrepareContext(languageSpec, context);
      }
      return result;
    }

    public bool TryPrepareContext(
      ProjectServerSpec siteSpec, Languages.LanguageSpec languageSpec, Execution.RunContext context)
    {
      var result = true;
      foreach (var server in WherePasses(siteSpec)) {
        result &= server.TryPrepareContext(languageSpec, context);
      }
      return result;
    }

    public bool TryPrepareContext(
      ProjectServerSpec siteSpec, Languages.LanguageSpec languageSpec, out Execution.RunContext context)
    {
      var result = true;
      context = new Execution.RunContext(false, false); //for eventual compilation.
      foreach (var server in WherePasses(siteSpec)) {
        result &= server.TryPrepareContext(languageSpec, context);
      }
      return result;
    }

    public bool TryPrepareContext(
      IProject project, Code code, Execution.RunContext context)
    {
      var result = true;
      foreach (var server in Query()) {
        result &= server.TryPrepareContext(project, code, context);
      }
      return result;
    }

    public bool TryPrepareContext(
      IProject project, Code code, out Execution.RunContext context)
    {
      var result = true;
      context = new Execution.RunContext(false, false);
      foreach (var server in Query()) {
        result &= server.TryPrepareContext(project, code, context);
      }
      return result;
    }

    public bool TryPrepareContext(
      ProjectServerSpec siteSpec, IProject project, Code code, Execution.RunContext context)
    {
      var result = true;
      foreach (var server in WherePasses(siteSpec)) {
        result &= server.TryPrepareContext(project, code, context);
      }
      return result;
    }

    public bool TryPrepareContext(
      ProjectServerSpec siteSpec, IProject project, Code code, out Execution.RunContext context)
    {
      var result = true;
      context = new Execution.RunContext(false, false); //for eventual compilation.
      foreach (var server in WherePasses(siteSpec)) {
        result &= server.TryPrepareContext(project, code, context);
      }
      return result;
    }

    /// <summary>
    /// Using this information loads the project from the storage, and
    /// returns it so that it can immediately be used.
    /// </summary>
    public IProject CreateProject(IStorage storage) {
      var server = WhereReads(storage).FirstOrDefault();

      if (server != null) {
        var project = server.CreateProject(storage);
        if (project != null) { return project; }
      }
      return null;
    }

    /// <summary>
    /// Using this information creates a new storage implementation and then 
    /// tries to load the project from the uri.
    /// If there was no way possible to load the project, null is returned.
    /// </summary>
    public IProject CreateProject(Uri uri) {
      var storage = RhinoCode.StorageSites.CreateStorage(uri);

      return CreateProject(storage);
    }
  }
}
