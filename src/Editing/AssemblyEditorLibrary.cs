/*
 * Presents a compiled assembly, read with Mono.Cecil, as a browsable tree of namespaces, types and
 * members for the code editor, filled one level at a time. The constructor loads the module and,
 * when present, its XML documentation file. Expand dispatches on the kind of the given path to one
 * of the Expand* methods, which reset that node and refill it; Reduce empties container nodes
 * again. Namespace expansion records each type in _types under its relative URI, and every later
 * type or member expansion finds its type there by URI, so a type's namespace must be expanded
 * before its members can be. A filter other than AnyEntry makes expansion recurse eagerly and drop
 * branches left empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Mono.Cecil;

using Rhino.Runtime.Code.Display;

using Rhino.Runtime.Code.Storage;

using Rhino.Runtime.Code.Serialization;

using LibraryFilter = Rhino.Runtime.Code.Editing.EditorLibraryFilter;

namespace Rhino.Runtime.Code.Editing
{
  /// <summary>
  /// Library node backed by a single assembly module; URIs of all nodes are relative, and Base
  /// locates them under the assembly name.
  /// </summary>
  sealed public class AssemblyEditorLibrary : EditorLibrary
  {
    /// <summary>
    /// Supplies documentation link sets for namespaces, types and each member kind; when no builder
    /// is given, every card gets a null link.
    /// </summary>
    public abstract class UrlBuilder
    {
      /// <summary>
      /// Base address that subclasses combine with namespace, type or member names.
      /// </summary>
      protected readonly Uri m_baseUri;

      public abstract UriSet CreateUri(string nameSpace);

      public abstract UriSet CreateUri(TypeDefinition typeDef);

      public abstract UriSet CreateUri(TypeDefinition typeDef, MethodDefinition methodDef);

      public abstract UriSet CreateUri(TypeDefinition typeDef, FieldDefinition fieldDef);

      public abstract UriSet CreateUri(TypeDefinition typeDef, PropertyDefinition propertyDef);

      public abstract UriSet CreateUri(TypeDefinition typeDef, EventDefinition eventDef);

      protected UrlBuilder(Uri baseUri) { m_baseUri = baseUri; }
    }

    /// <summary>
    /// Null when no XML file was found; every use goes through ?. so summaries are left empty and
    /// no type is treated as excluded.
    /// </summary>
    private readonly XMLSummaryReader _docs;
    private readonly ModuleDefinition _module;
    private readonly UrlBuilder _urlBuilder;
    /// <summary>
    /// Maps a type's relative URI, for example "Ns/Widget/", to its definition. Only
    /// ExpandNamespace writes it and nothing removes entries, so keys accumulate across expansions
    /// and a repeated URI overwrites the earlier definition.
    /// </summary>
    private readonly Dictionary<Uri, TypeDefinition> _types = new Dictionary<Uri, TypeDefinition>();

    public static AssemblyEditorLibrary FromAssembly(string assemblyPath)
    {
      return new AssemblyEditorLibrary(assemblyPath);
    }

    /// <summary>
    /// Relies on Assembly.Location, so the assembly must have been loaded from a file on disk.
    /// </summary>
    public static AssemblyEditorLibrary FromAssembly(System.Reflection.Assembly assembly)
    {
      return FromAssembly(assembly.Location);
    }

    /// <summary>
    /// Parameterless constructor for the serialization layer; it sets none of the readonly fields.
    /// </summary>
    [DataConstructor]
    AssemblyEditorLibrary() { }

    public AssemblyEditorLibrary(string assemblyFile, string? assemblyXmlFile = null, UrlBuilder? urlBuilder = null, bool isLegacy = false)
      : base(RhinoCode.Base)
    {
      var xmlFile = assemblyXmlFile;
      // Without an explicit XML path, looks for the conventional side-by-side documentation file,
      // for example "bin/Foo.dll" gives "bin/Foo.xml".
      if (string.IsNullOrEmpty(assemblyXmlFile))
      {
        var dllDir = Path.GetDirectoryName(assemblyFile);
        var mid = Path.GetFileNameWithoutExtension(assemblyFile);
        xmlFile = Path.Combine(dllDir, mid + ".xml");
      }

      if (File.Exists(xmlFile))
        _docs = new XMLSummaryReader(xmlFile);
      // Reads only the main module of the assembly; any read failure propagates to the caller.
      _module = ModuleDefinition.ReadModule(assemblyFile);
      _urlBuilder = urlBuilder;
      Name = _module.Assembly.Name.Name;
      Version = _module.Assembly.Name.Version;
      IsLegacy = isLegacy;
      // The trailing slash matters: relative URIs resolved against a base without it would replace
      // the last segment instead of nesting under the assembly name.
      Base = new Uri(Base, Name + "/");
    }

    public override void Expand(EditorLibraryPath path)
    {
      Expand(path, EditorLibraryFilter.AnyEntry);
    }

    public override void Expand(EditorLibraryPath path, EditorLibraryFilter filter)
    {
      // Starts from Module and ORs in every kind value the filter accepts, then widens the set so
      // ancestors of an accepted kind stay reachable: constants need enums, members need classes,
      // structs and unions, and any type kind needs namespaces.
      var kind = Enum.GetValues<EditorLibraryKind>().Where(filter.MatchesKind).Aggregate(EditorLibraryKind.Module, (k, v) => k | v);
      if (kind.HasFlag(EditorLibraryKind.Constant))
        kind |= EditorLibraryKind.Enum;
      if (kind.HasFlag(EditorLibraryKind.Field) || kind.HasFlag(EditorLibraryKind.Property) || kind.HasFlag(EditorLibraryKind.Constructor) || kind.HasFlag(EditorLibraryKind.Method) || kind.HasFlag(EditorLibraryKind.Event))
      { kind |= EditorLibraryKind.Union; kind |= EditorLibraryKind.Class; kind |= EditorLibraryKind.Struct; }
      if (kind.HasFlag(EditorLibraryKind.Enum) || kind.HasFlag(EditorLibraryKind.Union) || kind.HasFlag(EditorLibraryKind.Class) || kind.HasFlag(EditorLibraryKind.Struct))
        kind |= EditorLibraryKind.Namespace;

      // When the collected set is no more than Namespace, the filter falls back to all kinds, so a
      // filter that accepts no type or member kind does not hide the whole tree.
      if ((kind | EditorLibraryKind.Namespace) == EditorLibraryKind.Namespace)
        kind = EditorLibraryKind.All;
      // Merges the widened kind set into the caller's filter before any expansion uses it.
      filter |= kind;

      // Each case refills the node and then raises OnLibraryChanged once; a kind with no case,
      // such as Constant, changes nothing and raises no event.
      switch (path.Kind)
      {
        case EditorLibraryKind.Module:
          ExpandRoot(filter);
          OnLibraryChanged();
          break;
        case EditorLibraryKind.Namespace:
          ExpandNamespace(path, filter);
          OnLibraryChanged();
          break;
        case EditorLibraryKind.Enum:
          ExpandEnum(path, filter);
          OnLibraryChanged();
          break;
        case EditorLibraryKind.Class:
        case EditorLibraryKind.Struct:
        case EditorLibraryKind.Union:
          ExpandType(path, filter);
          OnLibraryChanged();
          break;
        case EditorLibraryKind.Field:
          ExpandTypeFields(path, filter);
          OnLibraryChanged();
          break;
        case EditorLibraryKind.Constructor:
          ExpandTypeConstructors(path, filter);
          OnLibraryChanged();
          break;
        case EditorLibraryKind.Property:
          ExpandTypeProperties(path, filter);
          OnLibraryChanged();
          break;
        case EditorLibraryKind.Method:
          ExpandTypeMethods(path, filter);
          OnLibraryChanged();
          break;
        case EditorLibraryKind.Event:
          ExpandTypeEvents(path, filter);
          OnLibraryChanged();
          break;
      }
    }

    /// <summary>
    /// Only container nodes are emptied; member group nodes and leaf entries are ignored and raise
    /// no change event.
    /// </summary>
    public override void Reduce(EditorLibraryPath path)
    {
      switch (path.Kind)
      {
        case EditorLibraryKind.Module:
        case EditorLibraryKind.Namespace:
        case EditorLibraryKind.Class:
        case EditorLibraryKind.Struct:
        case EditorLibraryKind.Union:
          ((IEditorLibraryPath)path).Reset();
          OnLibraryChanged();
          break;
      }
    }

    /// <summary>
    /// Rebuilds the top level from scratch, one node per namespace of the exported types.
    /// </summary>
    void ExpandRoot(EditorLibraryFilter filter)
    {
      ((IEditorLibraryPath)m_root).Reset();
      var nssdic = new List<string>();

      foreach (var typeDef in _module.GetExportedTypes())
      {
        // A namespace is only recorded once, but an excluded type does not record it, so the next
        // type in the same namespace is checked again; a namespace appears when at least one of
        // its exported types is not excluded by the docs.
        if (typeDef.TryGetNamespace(out var nameSpace) && !nssdic.Contains(nameSpace))
        {
          bool excluded = false;
          // TryCheckExcluded reports whether the docs know about the type; only when that succeeds
          // and the type is marked excluded is it skipped.
          var excl = _docs?.TryCheckExcluded(typeDef, out excluded) ?? false;
          if (excl && excluded)
            continue;
          nssdic.Add(nameSpace);
        }
      }
      nssdic.Sort();

      foreach (var nameSpace in nssdic)
      {
        var uri = new Uri(nameSpace + "/", UriKind.Relative);
        var card = new EditorLibraryCard(nameSpace, null, _urlBuilder?.CreateUri(nameSpace));
        var path = new EditorLibraryPath(EditorLibraryKind.Namespace, uri, nameSpace, card);
        // With the default filter the namespace is added unexpanded for later lazy loading;
        // otherwise it is expanded at once and kept only if some type survived.
        if (filter != EditorLibraryFilter.AnyEntry)
        {
          ExpandNamespace(path, filter);
          if (path.Paths.Any())
            ((IEditorLibraryPath)m_root).Add(path);
        }
        else
          ((IEditorLibraryPath)m_root).Add(path);
      }
    }

    /// <summary>
    /// The node is emptied before the kind check, so calling this on a non-namespace path leaves it
    /// empty.
    /// </summary>
    void ExpandNamespace(EditorLibraryPath path, EditorLibraryFilter filter)
    {
      ((IEditorLibraryPath)path).Reset();
      if (path.Kind != EditorLibraryKind.Namespace)
        return;

      foreach (var typeDef in _module.GetExportedTypesUnder(path.Title).OrderBy(t => t.Name))
      {
        bool excluded = false;
        var excl = _docs?.TryCheckExcluded(typeDef, out excluded) ?? false;
        if (excl && excluded)
          continue;
        var title = typeDef.GetRepr();

        var isOverriden = false;
        // When the filter accepts type kinds and the type's own title matches, the type is kept
        // below even if none of its members match.
        if (filter.MatchesKind(EditorLibraryKind.Enum) || filter.MatchesKind(EditorLibraryKind.Class) || filter.MatchesKind(EditorLibraryKind.Struct))
          isOverriden = filter.Matches(title);

        var summary = string.Empty;
        _docs?.TryGetSummary(typeDef, out summary);
        // Builds the key later used by ExpandType, ExpandEnum and the member expansions, for
        // example "Ns/" and "Widget" give "Ns/Widget/".
        var uri = new Uri($"{path.Uri}{title}/", UriKind.Relative);
        var card = new EditorLibraryCard(title, summary, _urlBuilder?.CreateUri(typeDef));

        // Registered before the keep-or-drop decision, so pruned types can still be looked up
        // later.
        _types[uri] = typeDef;
        // Enums are value types in metadata, so IsEnum has to be tested before IsValueType picks
        // Struct.
        if (typeDef.IsEnum)
        {
          var subPath = new EditorLibraryPath(EditorLibraryKind.Enum, uri, card);
          if (filter != EditorLibraryFilter.AnyEntry)
          {
            ExpandEnum(subPath, filter);
            if (subPath.Entries.Any() || isOverriden)
              ((IEditorLibraryPath)path).Add(subPath);
          }
          else
            ((IEditorLibraryPath)path).Add(subPath);
        }
        else
        {
          var kind = typeDef.IsValueType ? EditorLibraryKind.Struct : EditorLibraryKind.Class;
          var attr = EditorLibraryAttribute.Empty;
          // Static classes are emitted as abstract and sealed, which is how they are recognised
          // here.
          if (typeDef.IsAbstract && typeDef.IsSealed)
            attr |= EditorLibraryAttribute.Static;

          var subPath = new EditorLibraryPath(kind, uri, title, card, attr);
          if (filter != EditorLibraryFilter.AnyEntry)
          {
            ExpandType(subPath, filter);
            if (subPath.Paths.Any() || isOverriden)
              ((IEditorLibraryPath)path).Add(subPath);
          }
          else
            ((IEditorLibraryPath)path).Add(subPath);
        }
      }
    }

    /// <summary>
    /// Lists enum members sorted by value as text entries "Name = value", for example "Red = 1";
    /// the filter is applied to that whole text and each entry reuses the enum's card.
    /// </summary>
    void ExpandEnum(EditorLibraryPath path, EditorLibraryFilter filter)
    {
      ((IEditorLibraryPath)path).Reset();
      if (_types.TryGetValue(path.Uri, out var typeDef))
      {
        foreach (var tuple in typeDef.GetExportedEnumValues().OrderBy(k => k.Item2))
        {
          var repr = $"{tuple.Item1} = {tuple.Item2}";

          if (!filter.Matches(repr))
            continue;

          var uri = new Uri(path.Uri + repr, UriKind.Relative);
          var entry = new EditorLibraryEntry(EditorLibraryKind.Constant, uri, repr, path.Card);
          ((IEditorLibraryPath)path).Add(entry);
        }
      }
    }

    /// <summary>
    /// Builds member group nodes in a fixed order: constructors, fields, properties, methods,
    /// events; each Add* method checks its own kind against the filter.
    /// </summary>
    void ExpandType(EditorLibraryPath path, EditorLibraryFilter filter)
    {
      ((IEditorLibraryPath)path).Reset();
      if (_types.TryGetValue(path.Uri, out var typeDef))
      {
        AddConstructors(path, filter, typeDef);
        AddFields(path, filter, typeDef);
        AddProperties(path, filter, typeDef);
        AddMethods(path, filter, typeDef);
        AddEvents(path, filter, typeDef);
      }
    }

    void ExpandTypeConstructors(EditorLibraryPath path, EditorLibraryFilter filter)
    {
      ((IEditorLibraryPath)path).Reset();
      if (!filter.MatchesKind(EditorLibraryKind.Constructor))
        return;

      // Group URIs are built as the type URI plus "ctors/", so the parent URI is the key stored in
      // _types.
      if (_types.TryGetValue(path.Uri.GetParentUri(), out var typeDef))
      {
        foreach (var entry in GetConstructors(path, filter, typeDef))
          ((IEditorLibraryPath)path).Add(entry);
      }
    }

    void ExpandTypeFields(EditorLibraryPath path, EditorLibraryFilter filter)
    {
      ((IEditorLibraryPath)path).Reset();
      if (!filter.MatchesKind(EditorLibraryKind.Field))
        return;

      if (_types.TryGetValue(path.Uri.GetParentUri(), out var typeDef))
      {
        foreach (var entry in GetFields(path, filter, typeDef))
          ((IEditorLibraryPath)path).Add(entry);
      }
    }

    void ExpandTypeProperties(EditorLibraryPath path, EditorLibraryFilter filter)
    {
      ((IEditorLibraryPath)path).Reset();
      if (!filter.MatchesKind(EditorLibraryKind.Property))
        return;

      if (_types.TryGetValue(path.Uri.GetParentUri(), out var typeDef))
      {
        foreach (var entry in GetProperties(path, filter, typeDef))
          ((IEditorLibraryPath)path).Add(entry);
      }
    }

    /// <summary>
    /// Handles two path shapes: the "methods/" group directly under a type, and an overload node
    /// "Name(...)/" under that group, whose type sits two levels up.
    /// </summary>
    void ExpandTypeMethods(EditorLibraryPath path, EditorLibraryFilter filter)
    {
      ((IEditorLibraryPath)path).Reset();
      if (!filter.MatchesKind(EditorLibraryKind.Method))
        return;

      var parentUri = path.Uri.GetParentUri();
      if (parentUri.ToString().EndsWith("methods/"))
      {
        if (_types.TryGetValue(parentUri.GetParentUri(), out var typeDef))
        {
          // Recovers the method name from the overload node title, for example "Add(...)/" gives
          // "Add", then gathers every exported method with that name.
          var name = path.Uri.GetEndpointTitle().Replace("(...)/", string.Empty);
          var mds = typeDef.GetExportedMethods().Where(m => m.Name == name).ToArray();

          foreach (var entry in GetMethodOverloads(path, filter, typeDef, mds))
            ((IEditorLibraryPath)path).Add(entry);
        }
      }
      else
      {
        if (_types.TryGetValue(parentUri, out var typeDef))
        {
          foreach (var entry in GetMethods(path, filter, typeDef))
            ((IEditorLibraryPath)path).Add(entry);
        }
      }
    }

    /// <summary>
    /// Entries are added only when the type is known and the filter accepts events; otherwise the
    /// node stays empty after the reset.
    /// </summary>
    void ExpandTypeEvents(EditorLibraryPath path, EditorLibraryFilter filter)
    {
      ((IEditorLibraryPath)path).Reset();
      if (_types.TryGetValue(path.Uri.GetParentUri(), out var typeDef))
      {
        if (!filter.MatchesKind(EditorLibraryKind.Event))
          return;

        foreach (var entry in GetEvents(path, filter, typeDef))
          ((IEditorLibraryPath)path).Add(entry);
      }
    }

    /// <summary>
    /// Unlike the other groups, the constructor group also requires the type's own title to match
    /// the filter before it is attached.
    /// </summary>
    void AddConstructors(EditorLibraryPath path, EditorLibraryFilter filter, TypeDefinition typeDef)
    {
      if (!filter.MatchesKind(EditorLibraryKind.Constructor))
        return;

      var uri = new Uri($"{path.Uri}ctors/", UriKind.Relative);
      var cPath = new EditorLibraryPath(EditorLibraryKind.Constructor, uri, "Constructors", null);
      foreach (var entry in GetConstructors(cPath, filter, typeDef))
        ((IEditorLibraryPath)cPath).Add(entry);

      if (cPath.Entries.Any() && filter.Matches(path.Title))
        ((IEditorLibraryPath)path).Add(cPath);
    }

    /// <summary>
    /// Fields group, attached only when at least one field survives exclusion and filtering.
    /// </summary>
    void AddFields(EditorLibraryPath path, EditorLibraryFilter filter, TypeDefinition typeDef)
    {
      if (!filter.MatchesKind(EditorLibraryKind.Field))
        return;

      var uri = new Uri($"{path.Uri}fields/", UriKind.Relative);
      var cPath = new EditorLibraryPath(EditorLibraryKind.Field, uri, "Fields", null);

      foreach (var entry in GetFields(cPath, filter, typeDef))
        ((IEditorLibraryPath)cPath).Add(entry);

      if (cPath.Entries.Any())
        ((IEditorLibraryPath)path).Add(cPath);
    }

    void AddProperties(EditorLibraryPath path, EditorLibraryFilter filter, TypeDefinition typeDef)
    {
      if (!filter.MatchesKind(EditorLibraryKind.Property))
        return;

      var uri = new Uri($"{path.Uri}props/", UriKind.Relative);
      var cPath = new EditorLibraryPath(EditorLibraryKind.Property, uri, "Properties", null);

      foreach (var entry in GetProperties(cPath, filter, typeDef))
        ((IEditorLibraryPath)cPath).Add(entry);

      if (cPath.Entries.Any())
        ((IEditorLibraryPath)path).Add(cPath);
    }

    void AddMethods(EditorLibraryPath path, EditorLibraryFilter filter, TypeDefinition typeDef)
    {
      if (!filter.MatchesKind(EditorLibraryKind.Method))
        return;

      // Method groups can hold both single-method entries and overload sub-paths, so both are
      // checked before attaching.
      var uri = new Uri($"{path.Uri}methods/", UriKind.Relative);
      var cPath = new EditorLibraryPath(EditorLibraryKind.Method, uri, "Methods", null);

      foreach (var entry in GetMethods(cPath, filter, typeDef))
        ((IEditorLibraryPath)cPath).Add(entry);

      if (cPath.Paths.Any() || cPath.Entries.Any())
        ((IEditorLibraryPath)path).Add(cPath);
    }

    void AddEvents(EditorLibraryPath path, EditorLibraryFilter filter, TypeDefinition typeDef)
    {
      if (!filter.MatchesKind(EditorLibraryKind.Event))
        return;

      var uri = new Uri($"{path.Uri}events/", UriKind.Relative);
      var cPath = new EditorLibraryPath(EditorLibraryKind.Event, uri, "Events", null);

      foreach (var entry in GetEvents(cPath, filter, typeDef))
        ((IEditorLibraryPath)cPath).Add(entry);

      if (cPath.Entries.Any())
        ((IEditorLibraryPath)path).Add(cPath);
    }

    /// <summary>
    /// The filter is discarded: every exported constructor is listed and s_exclude is not applied.
    /// </summary>
    IEnumerable<EditorLibraryEntry> GetConstructors(EditorLibraryPath path, EditorLibraryFilter _, TypeDefinition typeDef)
    {
      foreach (var ctorDef in typeDef.GetExportedCtors())
      {
        var repr = ctorDef.GetCtorRepr();
        var uri = new Uri(path.Uri + repr, UriKind.Relative);
        var card = new EditorLibraryCard(repr, null, _urlBuilder?.CreateUri(typeDef, ctorDef));
        yield return new EditorLibraryEntry(EditorLibraryKind.Constructor, uri, repr, card);
      }
    }

    IEnumerable<EditorLibraryEntry> GetFields(EditorLibraryPath path, EditorLibraryFilter filter, TypeDefinition typeDef)
    {
      foreach (var fieldDef in typeDef.GetExportedFields())
      {
        var repr = fieldDef.GetRepr();
        // Exclusion is tested on the plain member name, while the filter is matched against the
        // display text.
        if (s_exclude.Contains(fieldDef.Name))
          continue;
        if (!filter.Matches(repr))
          continue;

        var uri = new Uri(path.Uri + repr, UriKind.Relative);
        var card = new EditorLibraryCard(repr, null, _urlBuilder?.CreateUri(typeDef, fieldDef));
        var attr = fieldDef.IsStatic ? EditorLibraryAttribute.Static : 0;
        yield return new EditorLibraryEntry(EditorLibraryKind.Field, uri, repr, card, attr);
      }
    }

    IEnumerable<EditorLibraryEntry> GetProperties(EditorLibraryPath path, EditorLibraryFilter filter, TypeDefinition typeDef)
    {
      foreach (var propertyDef in typeDef.GetExportedProperties())
      {
        var repr = propertyDef.GetRepr();
        if (s_exclude.Contains(propertyDef.Name))
          continue;
        if (!filter.Matches(repr))
          continue;

        var uri = new Uri(path.Uri + repr, UriKind.Relative);
        var card = new EditorLibraryCard(repr, null, _urlBuilder?.CreateUri(typeDef, propertyDef));

        var attr = EditorLibraryAttribute.Empty;
        // Static is taken from whichever accessors exist; a missing getter marks WriteOnly and a
        // missing setter marks ReadOnly, so a static get-only property becomes Static plus
        // ReadOnly.
        if (propertyDef.GetMethod is MethodDefinition getter)
          attr |= getter.IsStatic ? EditorLibraryAttribute.Static : 0;
        else
          attr |= EditorLibraryAttribute.WriteOnly;

        if (propertyDef.SetMethod is MethodDefinition setter)
          attr |= setter.IsStatic ? EditorLibraryAttribute.Static : 0;
        else
          attr |= EditorLibraryAttribute.ReadOnly;

        yield return new EditorLibraryEntry(EditorLibraryKind.Property, uri, repr, card, attr);
      }
    }

    /// <summary>
    /// Groups methods by name in the hash set's enumeration order, not sorted. Overloaded names are
    /// added to path as "Name(...)/" sub-paths as a side effect of enumeration, so they appear only
    /// once the caller consumes the sequence; only single methods are yielded.
    /// </summary>
    IEnumerable<EditorLibraryEntry> GetMethods(EditorLibraryPath path, EditorLibraryFilter filter, TypeDefinition typeDef)
    {
      var allmds = typeDef.GetExportedMethods().ToArray();
      var names = allmds.Select(m => m.Name).ToHashSet();
      foreach (var name in names)
      {
        var mds = allmds.Where(m => m.Name == name).ToArray();
        if (mds.Length > 1)
        {
          var uri = new Uri(path.Uri + name + "(...)/", UriKind.Relative);
          var subPath = new EditorLibraryPath(EditorLibraryKind.Method, uri, null);
          foreach (var overloadEntry in GetMethodOverloads(subPath, filter, typeDef, mds))
            ((IEditorLibraryPath)subPath).Add(overloadEntry);

          // An overload node is kept only if at least one overload passed the name filter and
          // exclusion.
          if (subPath.Entries.Any())
            ((IEditorLibraryPath)path).Add(subPath);
          continue;
        }
        if (TryGetMethod(path, filter, typeDef, mds.First(), out var entry))
          yield return entry;
      }
    }

    IEnumerable<EditorLibraryEntry> GetMethodOverloads(EditorLibraryPath path, EditorLibraryFilter filter, TypeDefinition typeDef, MethodDefinition[] mds)
    {
      foreach (var methodDef in mds)
      {
        if (TryGetMethod(path, filter, typeDef, methodDef, out var entry))
          yield return entry;
      }
    }

    /// <summary>
    /// Filters on the plain method name rather than the display text, so all overloads of a name
    /// pass or fail together; the display text still gives each overload its own URI.
    /// </summary>
    bool TryGetMethod(EditorLibraryPath path, EditorLibraryFilter filter, TypeDefinition typeDef, MethodDefinition methodDef, out EditorLibraryEntry entry)
    {
      entry = null;
      if (s_exclude.Contains(methodDef.Name))
        return false;
      if (!filter.Matches(methodDef.Name))
        return false;

      var repr = methodDef.GetRepr();
      var uri = new Uri($"{path.Uri}{repr}", UriKind.Relative);
      var card = new EditorLibraryCard(repr, null, _urlBuilder?.CreateUri(typeDef, methodDef));
      var attr = methodDef.IsStatic ? EditorLibraryAttribute.Static : 0;
      entry = new EditorLibraryEntry(EditorLibraryKind.Method, uri, repr, card, attr);
      return true;
    }

    /// <summary>
    /// Events are filtered like fields: excluded names skipped, the filter matched against the
    /// display text, no static attribute recorded.
    /// </summary>
    IEnumerable<EditorLibraryEntry> GetEvents(EditorLibraryPath path, EditorLibraryFilter filter, TypeDefinition typeDef)
    {
      foreach (var eventDef in typeDef.GetExportedEvents())
      {
        var repr = eventDef.GetRepr();
        if (s_exclude.Contains(eventDef.Name))
          continue;
        if (!filter.Matches(repr))
          continue;

        var uri = new Uri(path.Uri + repr, UriKind.Relative);
        var card = new EditorLibraryCard(repr, null, _urlBuilder?.CreateUri(typeDef, eventDef));
        yield return new EditorLibraryEntry(EditorLibraryKind.Event, uri, repr, card);
      }
    }

    /// <summary>
    /// Names of common object and IDisposable members hidden from field, property, method and event
    /// listings; constructors are not checked against it.
    /// </summary>
    readonly static string[] s_exclude = new string[] { "ToString", "Equals", "GetHashCode", "ReferenceEquals", "GetType", "Dispose" };
  }


}
