/*
 * Decides whether a name may be used as a script parameter. The name must not be one of the
 * language's keywords, and it must match an identifier pattern: a letter or underscore followed by
 * letters, digits or underscores. The Param and ParamType overloads funnel into the (name, Type)
 * check, which subclasses can override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public class LanguageSyntax
{
  #region Fields

  public IEnumerable<string> Keywords { get; } = Enumerable.Empty<string>();

  #endregion


  #region Construction

  public LanguageSyntax()
  {

  }

  public LanguageSyntax(IEnumerable<string> keywords)
  {
    Keywords = keywords;
  }

  #endregion


  #region Members

  public virtual bool IsValidParam(string name)
  {
    // The keyword test is an exact, case-sensitive match against the sequence, so a keyword in
    // different casing is judged by the pattern alone.
    if (Keywords.Contains(name))
    {
      return false;
    }
    return s_varmatcher.Match(name).Success;
  }

  public virtual bool IsValidParam(string name, Type type)
  {
    if (Keywords.Contains(name))
    {
      return false;
    }
    return s_varmatcher.Match(name).Success;
  }

  public bool IsValidParam(string name, ParamType paramType)
    => IsValidParam(name, paramType.Type);

  public bool IsValidParam(Param param)
    => IsValidParam(param.Name, param.ValueType);

  #endregion


  #region Statics

  /// <summary>
  /// Examples: "x1" and "_a" match, while "1x" and "a-b" do not.
  /// </summary>
  private static readonly Regex s_varmatcher = new(@"\A[_a-zA-Z][_a-zA-Z0-9]*\z");

  public static LanguageSyntax None { get; } = new();

  #endregion
}
