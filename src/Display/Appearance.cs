/*
 * Names the light and dark appearances, each with its text name.
 */
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Display
{
    public enum Appearance
    {
        [EnumValueName("light")]
        Light = 0,

        [EnumValueName("dark")]
        Dark = 1
    }
}
