/*
 * Base for code templates that exposes language, identity, title, text, location, environment and
 * parameter lists as properties with private setters. Derived classes supply serialisation through
 * Read and Write. Sorting goes by title, equality by Id, and ToString prints the title or the Id,
 * followed by the location when one is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.CodeAnalysis;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Editing
{
  /// <summary>Common methods of a template including both single file and project templates.</summary>
  public abstract class TemplateProperties : ICode
  {
    #region properties

    /// <summary>Language specification.</summary>
    public LanguageSpec LanguageSpec { get; private set; }

    /// <summary>Persistent identifier.</summary>
    public Guid Id { get; private set; }

    /// <summary>Pretty name of the underlying code.</summary>
    public string Title { get; private set; }

    /// <summary>Underlying code.</summary>
    public string Text { get; private set; }

    /// <summary>Optional source code location.</summary>
    public Uri Uri { get; private set; }

    /// <summary>
    ///   <para>Unique environment identifier(s).</para>
    /// </summary>
    public string EnvironId { get; private set; }

    /// <summary>Named inputs.</summary>
    public IEnumerable<Param> Inputs { get; private set; }

    /// <summary>Named outputs.</summary>
    public IEnumerable<Param> Outputs { get; private set; }

    #endregion

    /// <summary>
    ///   <para>Let's you check if two codes have the same signature.</para>
    /// </summary>
    public string Signature => this.ComputeSignature();

    public virtual int CompareTo(ICode other)
    {
      // A null other sorts before this template. An empty or null Title returns -1, placing this
      // template first, unless the other title is also empty or null, which returns 0.
      if (other == null)
        return 1;
      if (string.IsNullOrEmpty(Title))
        return string.IsNullOrEmpty(other.Title) ? 0 : -1;
      // string.CompareTo is culture-sensitive, and it treats a null other.Title as less than any
      // non-empty title.
      return Title.CompareTo(other.Title);
    }

    public virtual bool Equals(ICode other)
    {
      // Only the Ids are compared, so title, text and language play no part in equality.
      return other != null && Id == other.Id;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as ICode);
    }

    public override int GetHashCode()
    {
      return Id.GetHashCode();
    }

    public override string ToString()
    {
      // A template titled Sphere with no Uri prints as Sphere in double quotes. With a Uri, the
      // output appends @ and the Uri. An empty title falls back to the Id's default Guid text.
      var name = string.IsNullOrEmpty(Title) ? Id.ToString() : Title;
      return
        Uri == null ? $"\"{name}\"" :
        $"\"{name}\" @ {Uri}";
    }

    /// <inheritdoc cref="ISerializable.Read"/>
    public abstract void Read(IReader reader);

    /// <inheritdoc cref="ISerializable.Write"/>
    public abstract void Write(IWriter writer);
  }
}
