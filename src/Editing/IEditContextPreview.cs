/*
 * Switches an editor between preview and editing; IsEditing tells which mode is active.
 */
namespace Rhino.Runtime.Code.Editing
{
    public interface IEditContextPreview
    {
        bool IsEditing { get; }

        void Preview();
        void Edit();
    }
}
