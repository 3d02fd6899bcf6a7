/*
 * Declares an editor for a Template, with its title, properties and library. Because it is an
 * IValidatedContext, it also exposes a Result and an Edited event, and ApplyEdits applies the
 * changes made.
 */
using System;

namespace Rhino.Runtime.Code.Editing
{
    public delegate void TemplateEditContextHandler();
    public delegate void TemplateEditContextHandler<TArgs>(TArgs args)
        where TArgs : EventArgs;

    public interface ITemplateEditContext : IEditContext, IDisposable, IValidatedContext
    {
        string Title { get; }

        TemplateProperties Properties { get; }
        Template Template { get; }

        ILibrary Library { get; }

        void ApplyEdits();
    }
}
