/*
 * The base contract for editors: an identity, a widget lookup by type and an asynchronous theme
 * setter, and it is disposable.
 */
using System;
using System.Threading.Tasks;

namespace Rhino.Runtime.Code.Editing
{
    public delegate void EditContextHandler();
    public delegate void EditContextHandler<TArgs>(TArgs args)
        where TArgs : EventArgs;

    public interface IEditContext : IDisposable
    {
        EditorIdentity Id { get; }

        /// <summary>
        /// TWidget is limited to reference types, so an implementation can return null when it has
        /// no widget of that type.
        /// </summary>
        TWidget GetWidget<TWidget>()
            where TWidget : class;

        Task SetTheme(EditorTheme theme);
    }
}
