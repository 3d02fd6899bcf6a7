/*
 * Declares an editor bound to one Code. It raises context-menu, open-code and error-expanded
 * events and offers asynchronous operations for options, read-only mode, position, selection and
 * casing, find, breakpoint markers, folding, diagnosis and formatting.
 */
using System;
using System.Threading.Tasks;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Editing
{
    /// <summary>
    /// The target casings for TransformSelectedToCase.
    /// </summary>
    public enum TextCasing
    {
        UpperCase = 0,
        LowerCase = 1,
        TitleCase = 2,
        SnakeCase = 3,
        CamelCase = 4,
        KebabCase = 5
    }

    /// <summary>
    /// Through IEditContext it also has an identity, a widget lookup and a theme setter.
    /// </summary>
    public interface ICodeEditContext : IEditContext, IDisposable
    {
        event EditContextHandler<EditorContextMenuEventArgs> ContextMenu;
        event EditContextHandler<EditorContextOpenCodeArgs> OpenCode;
        event EditContextHandler<EditorContextErrorExpandedArgs> ErrorExpanded;

        Code Code { get; }

        Task SetOptions(EditorOptions options);
        Task SetReadOnly(bool readOnly);

        Task Goto(TextPosition position);
        Task<TextPosition> GetPosition();

        Task<string> GetSelected();
        Task TransformSelectedToCase(TextCasing casing);

        Task Find(TextSearchCriteria criteria);
        Task GotoFind(TextPosition position);
        Task ClearFind();

        Task Break(TextPosition position);
        Task BreakWithException(TextPosition position, string message, string description);
        Task ClearBreak(TextPosition position);
        Task ClearBreak();

        Task FoldAll();
        Task UnfoldAll();
        Task FoldLevel(int level);
        Task UnfoldLevel(int level);
        Task FoldRegions();
        Task UnfoldRegions();

        Task Diagnose();
        Task Diagnose(DiagnoseOptions options);

        Task Format();
        Task Format(FormatOptions options);
    }
}
