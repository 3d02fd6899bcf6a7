/*
 * Defines editor factories and language-support contracts, with generic bases that bridge the
 * non-generic interfaces to a specific Code subtype. Editor<TCode> and EditorSupport<TCode>
 * implement the non-generic members explicitly and downcast the Code to TCode. On a type mismatch
 * the editor bridge returns null, while each support bridge throws WrongCodeTypeException. Support
 * bridges check Capabilities first, and the overridable TCode methods throw
 * NotImplementedException by default, so a support must override each service it turns on.
 */
using Rhino.Runtime.Code.Diagnostics;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Rhino.Runtime.Code.Editing
{
    public interface IEditor
    {
        /// <summary>
        /// The caller picks TControl, the control type the returned context exposes.
        /// </summary>
        IEditContext<TControl> CreateContext<TControl>(Code code, IEditorSupport support, EditorOptions options);
    }

    public abstract class Editor : IEditor
    {
        public abstract IEditContext<TControl> CreateContext<TControl>(Code code, IEditorSupport support, EditorOptions options);
    }

    /// <summary>
    /// Language services an EditContext calls on worker threads; Capabilities tells EditContext
    /// which calls it may make.
    /// </summary>
    public interface IEditorSupport
    {
        EditorSupportCapabilities Capabilities { get; }

        IEnumerable<Diagnostic> Diagnose(Code code, EditorDiagnoseOptions options, CancellationToken token);
        string Format(Code code, EditorFormatOptions options, CancellationToken token);

        IEnumerable<string> Hover(Code code, int position);
        IEnumerable<string> Complete(Code code, int position);

        void Initialize();
        void Shutdown();
    }

    public interface IEditor<TCode> : IEditor where TCode : Code
    {
        IEditContext<TControl> CreateContext<TControl>(TCode code, IEditorSupport support, EditorOptions options);
    }

    public abstract class Editor<TCode> : IEditor<TCode> where TCode : Code
    {
        /// <summary>
        /// Returns null rather than throwing when the Code is not a TCode, so callers must check
        /// for null.
        /// </summary>
        IEditContext<TControl> IEditor.CreateContext<TControl>(Code code, IEditorSupport support, EditorOptions options)
        {
            if (code is TCode c)
                return CreateContext<TControl>(c, support, options);

            return null;
        }

        public abstract IEditContext<TControl> CreateContext<TControl>(TCode code, IEditorSupport support, EditorOptions options);
    }
    public interface IEditorSupport<TCode> : IEditorSupport where TCode : Code
    {
        IEnumerable<Diagnostic> Diagnose(TCode code, EditorDiagnoseOptions options, CancellationToken token);
        string Format(TCode code, EditorFormatOptions options, CancellationToken token);

        IEnumerable<string> Hover(TCode code, int position);
        IEnumerable<string> Complete(TCode code, int position);
    }

    public abstract class EditorSupport<TCode> : IEditorSupport<TCode> where TCode : Code
    {
        public abstract EditorSupportCapabilities Capabilities { get; }

        /// <summary>
        /// Checks the capability before the type: a disabled feature throws NotImplementedException
        /// even for the right Code type, and a mismatched type with the feature on throws
        /// WrongCodeTypeException.
        /// </summary>
        IEnumerable<Diagnostic> IEditorSupport.Diagnose(Code code, EditorDiagnoseOptions options, CancellationToken token)
        {
            if (Capabilities.Diagnostics)
            {
                if (code is TCode c)
                    return Diagnose(c, options, token);

                throw new Code.WrongCodeTypeException();
            }

            throw new NotImplementedException();
        }

        string IEditorSupport.Format(Code code, EditorFormatOptions options, CancellationToken token)
        {
            if (Capabilities.Formatting)
            {
                if (code is TCode c)
                    return Format(c, options, token);

                throw new Code.WrongCodeTypeException();
            }

            throw new NotImplementedException();
        }

        IEnumerable<string> IEditorSupport.Hover(Code code, int position)
        {
            if (Capabilities.Hover)
            {
                if (code is TCode c)
                    return Hover(c, position);

                throw new Code.WrongCodeTypeException();
            }

            throw new NotImplementedException();
        }

        IEnumerable<string> IEditorSupport.Complete(Code code, int position)
        {
            if (Capabilities.Completion)
            {
                if (code is TCode c)
                    return Complete(c, position);

                throw new Code.WrongCodeTypeException();
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Base versions throw, so a subclass that turns a capability on must override the matching
        /// method.
        /// </summary>
        public virtual IEnumerable<Diagnostic> Diagnose(TCode code, EditorDiagnoseOptions options, CancellationToken token)
        {
            throw new NotImplementedException();
        }

        public virtual string Format(TCode code, EditorFormatOptions options, CancellationToken token)
        {
            throw new NotImplementedException();
        }

        public virtual IEnumerable<string> Hover(TCode code, int position)
        {
            throw new NotImplementedException();
        }

        public virtual IEnumerable<string> Complete(TCode code, int position)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// EditContext calls Initialize from its constructor and Shutdown from Dispose; both do
        /// nothing unless overridden.
        /// </summary>
        public virtual void Initialize()
        {
        }

        public virtual void Shutdown()
        {
        }
    }
}
