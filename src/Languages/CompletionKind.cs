/*
 * Kinds of completion items, numbered from 0 to 27 in alphabetical order with no gaps.
 */
using System;
using System.IO;

namespace Rhino.Runtime.Code.Languages
{
    public enum CompletionKind
    {
        Class = 0,
        Color = 1,
        Constant = 2,
        Constructor = 3,
        Customcolor = 4,
        Enum = 5,
        EnumMember = 6,
        Event = 7,
        Field = 8,
        File = 9,
        Folder = 10,
        Function = 11,
        Interface = 12,
        Issue = 13,
        Keyword = 14,
        Method = 15,
        Module = 16,
        Operator = 17,
        Property = 18,
        Reference = 19,
        Snippet = 20,
        Struct = 21,
        Text = 22,
        TypeParameter = 23,
        Unit = 24,
        User = 25,
        Value = 26,
        Variable = 27,
    }
}
