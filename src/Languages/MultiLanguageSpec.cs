using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents a collection of language specs.
  /// </summary>
  public sealed class MultiLanguageSpec : LanguageSpec, ICollection<LanguageSpec>
  {
    private HashSet<LanguageSpec> _specs = new HashSet<LanguageSpec>();

    /// <inheritdoc/>
    [DataConstructor]
    public MultiLanguageSpec() : base(Any)
    { }

    /// <summary>
    /// Constructs a new instance of the <see cref="MultiLanguageSpec"/> class.
    /// </summary>
    /// <param name="specs">The specs to include.</param>
    public MultiLanguageSpec(IEnumerable<LanguageSpec> specs) : this() => _specs = new HashSet<LanguageSpec>(specs);

    /// <summary>
    /// Determines whether any of the language specs in this collection matches the specified language spec.
    /// </summary>
    /// <param name="languageSpec">The language spec to compare.</param>
    /// <returns><see langword="true"/> if any language spec in this collection matches the specified language spec; otherwise, <see langword="false"/>.</returns>
    public bool Matches(LanguageSpec languageSpec)
    {
      if (languageSpec is null)
        return false;

      return _specs.Any(s => s.Matches(languageSpec));
    }
    public override bool Matches(RegistryVersionedSpec other) => Matches(other as LanguageSpec);

    /// <inheritdoc/>
    public int Count => _specs.Count;

    /// <inheritdoc/>
    public bool IsReadOnly => ((ICollection<LanguageSpec>)_specs).IsReadOnly;

    /// <inheritdoc/>
    public void Add(LanguageSpec item) => _specs.Add(item);
    /// <inheritdoc/>
    public void Clear() => _specs.Clear();

    /// <inheritdoc/>
    public bool Contains(LanguageSpec item) => _specs.Contains(item);
    /// <inheritdoc/>
    public void CopyTo(LanguageSpec[] array, int arrayIndex) => _specs.CopyTo(array, arrayIndex);

    /// <inheritdoc/>
    public bool Remove(LanguageSpec item) => _specs.Remove(item);

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    /// <inheritdoc/>
    public IEnumerator<LanguageSpec> GetEnumerator() => _specs.GetEnumerator();

    /// <inheritdoc/>
    public override void Read(IReader reader) => _specs = reader.ReadArray<LanguageSpec>("languages").ToHashSet();

    /// <inheritdoc/>
    public override void Write(IWriter writer) => writer.WriteArray("languages", _specs);
  }
}
