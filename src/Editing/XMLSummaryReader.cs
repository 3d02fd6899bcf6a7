/*
 * Loads an XML documentation file once and answers two questions about a type: whether it carries
 * an exclude tag, and what its summary says. The constructor indexes every member element by its
 * name attribute. Each query turns a Type or a Cecil TypeDefinition into a "T:" key, looks the key
 * up and re-parses the stored fragment to find the first matching element. Summaries are flattened
 * to plain text by a recursive walk, with each trimmed piece on its own line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

using Mono.Cecil;

namespace Rhino.Runtime.Code.Editing
{
  /// <summary>
  /// Provides access to xml documentation of types.
  /// </summary>
  public sealed class XMLSummaryReader
  {
    #region fields

    /// <summary>
    /// Maps a documentation member name, such as a "T:" type key, to that member's full outer XML,
    /// which stays unparsed until it is queried.
    /// </summary>
    readonly Dictionary<string, string> _docMembers = new Dictionary<string, string>();

    #endregion

    #region constructors

    public XMLSummaryReader(string xmlPath)
    {
      // FileShare.ReadWrite lets the file be opened even while another handle has it open for
      // writing.
      using (var stream = new System.IO.FileStream(xmlPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
      using (var xml = System.Xml.XmlReader.Create(stream))
      {
        while (!xml.EOF)
        {
          if (xml.NodeType == XmlNodeType.Element && xml.Name == "member")
          {
            var name = xml["name"];
            // ReadOuterXml leaves the reader on the node after the element, so the loop carries on
            // from there. A repeated name overwrites the earlier entry, so the last one wins.
            _docMembers[name] = xml.ReadOuterXml();
          }
          else
          {
            xml.Read();
          }
        }
      }
    }

    #endregion

    #region exclud methods

    /// <summary>
    /// Check the documentation to determine whether a type has been excluded from the API.
    /// This is typically for objects from types that are provided for future compatiblity.
    /// </summary>
    public bool TryCheckExcluded(Type type, out bool excluded) => TryCheckExcluded(GetTypeKey(type.FullName), out excluded);

    /// <summary>
    /// Check the documentation to determine whether a type has been excluded from the API.
    /// This is typically for objects from types that are provided for future compatiblity.
    /// </summary>
    public bool TryCheckExcluded(TypeDefinition type, out bool excluded)
    {
      excluded = false;
      // The lookup is short-circuited: if TryGetName fails, the dictionary is never consulted and
      // excluded stays false.
      return type.TryGetName(out var name) && TryCheckExcluded(GetTypeKey(name), out excluded);
    }

    /// <summary>
    /// Get the summary of a type.
    /// </summary>
    public bool TryGetSummary(Type type, out string summary) => TryGetSummary(GetTypeKey(type.FullName), out summary);

    /// <summary>
    /// Get the summary of a type.
    /// </summary>
    public bool TryGetSummary(TypeDefinition type, out string summary)
    {
      summary = null;
      return type.TryGetName(out var name) && TryGetSummary(GetTypeKey(name), out summary);
    }

    /// <summary>
    /// Returns true only when an exclude element is found. A documented type without one and an
    /// undocumented type both return false with excluded false, so callers cannot tell those two
    /// cases apart.
    /// </summary>
    bool TryCheckExcluded(string key, out bool excluded)
    {
      excluded = false;
      if (TryGetXML(key, out var xml))
      {
        using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xml)))
        {
          while (reader.Read())
          {
            if (reader.NodeType == XmlNodeType.Element && reader.Name == "exclude")
            {
              excluded = true;
              return true;
            }
          }
        }
      }

      return false;
    }

    bool TryGetSummary(string key, out string summary)
    {
      summary = null;
      if (TryGetXML(key, out var xml))
      {
        using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xml)))
        {
          while (reader.Read())
          {
            if (reader.NodeType == XmlNodeType.Element && reader.Name == "summary")
            {
              // Only the first summary element is used.
              summary = RenderText(reader.ReadOuterXml());
              return true;
            }
          }
        }
      }

      return false;
    }

    #endregion

    #region helper methods

    private bool TryGetXML(string key, out string xml) => _docMembers.TryGetValue(key, out xml);

    /// <summary>
    /// Walks the children of the root node, recursing into elements and cleaning text nodes.
    /// Attributes are never read, so a tag such as see cref adds nothing. Each non-empty piece is
    /// trimmed and followed by Environment.NewLine. For example "&lt;summary&gt; Gets the
    /// &lt;c&gt;Id&lt;/c&gt; value. &lt;/summary&gt;" yields three lines: "Gets the", "Id" and
    /// "value.".
    /// </summary>
    private static string RenderText(string xml)
    {
      var summary = string.Empty;

      var doc = new XmlDocument();
      doc.LoadXml(xml);
      foreach (var item in doc.FirstChild.ChildNodes.OfType<XmlNode>())
      {
        var value = string.Empty;
        switch (item.NodeType)
        {
          case XmlNodeType.Element:
            value = RenderText(item.OuterXml);
            break;
          case XmlNodeType.Text:
            value = GetCleanString(item.InnerText);
            break;
        }

        if (!string.IsNullOrEmpty(value))
        {
          summary = $"{summary}{value.Trim()}{Environment.NewLine}";
        }
      }

      return summary;
    }

    private static string GetCleanString(string text)
    {
      // Drops triple slashes copied into the text. Runs of whitespace, line breaks included, are
      // then collapsed to single spaces.
      text = text.Replace("///", string.Empty);
      text = Regex.Replace(text, @"\s+", " ");
      return text;
    }

    private static string GetTypeKey(string type) => $"T:{GetBaseKey(type)}";

    /// <summary>
    /// The greedy pattern removes everything from the first '[' to the last ']', and the '+'
    /// nested-type separators become dots. For example "Ns.Outer+Inner" becomes "Ns.Outer.Inner",
    /// and "Ns.Box`1[[System.Int32, mscorlib]]" becomes "Ns.Box`1".
    /// </summary>
    private static string GetBaseKey(string type) => Regex.Replace(type, @"\[.*\]", string.Empty).Replace('+', '.');

    #endregion
  }
}
