/*
 * Editor kinds: none, a text editor or an external one, each with its text name.
 */
using Microsoft.CodeAnalysis;
using Rhino.Runtime.Code.Serialization;


namespace Rhino.Runtime.Code.Editing
{
    public enum EditorKind
    {
        [EnumValueName("none")]
        None = 0,
        [EnumValueName("text")]
        Text = 1,
        [EnumValueName("external")]
        External = 2
    }
}
