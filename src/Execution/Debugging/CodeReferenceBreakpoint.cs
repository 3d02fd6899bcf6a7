/*
 * Implements a breakpoint tied to a position in a code document, held as a code reference made of
 * a URI and a text position. It matches any frame whose reference equals it, whatever the frame's
 * event. Every constructor sets the reference, an "position @ source title" title and the active
 * flag, which defaults to active. The With methods rebuild the breakpoint against another code or
 * URI, keeping the position and active flag; the breakpoint set uses them to retarget breakpoints.
 * Equality and hashing use only the reference, so the title and active flag never distinguish two
 * breakpoints.
 */
using System;
using System.Runtime.Serialization;

using Rhino.Runtime.Code.Serialization;

using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    /// <summary>
    /// Represents a breakpoint with a given code location, which will match. 
    /// </summary>
    public sealed class CodeReferenceBreakpoint : DebugBreakpoint, IEquatable<CodeReferenceBreakpoint>
    {
        /// <summary>
        /// Defaults to CodeReference.Empty, which Write skips, so an empty reference is stored as
        /// absent.
        /// </summary>
        public CodeReference Reference { get; private set; } = CodeReference.Empty;

        [DataConstructor]
        private CodeReferenceBreakpoint() { }

        #region Constructors

            /// <summary>
            /// The ICode overloads take both the URI and the display title from the code object; a
            /// null code throws NullReferenceException on code.Uri rather than
            /// ArgumentNullException.
            /// </summary>
            public CodeReferenceBreakpoint(ICode code, int lineNo, bool active = true)
            {
                Reference = new CodeReference(code.Uri, new TextPosition(lineNo));
                Title = string.Format("{0} @ {1}", Reference.Position, code.Title);
                IsActive = active;
            }
            public CodeReferenceBreakpoint(ICode code, int lineNo, int columnNo, bool active = true)
            {
                Reference = new CodeReference(code.Uri, new TextPosition(lineNo, columnNo));
                Title = string.Format("{0} @ {1}", Reference.Position, code.Title);
                IsActive = active;
            }
            public CodeReferenceBreakpoint(ICode code, TextPosition position, bool active = true)
            {
                Reference = new CodeReference(code.Uri, position);
                Title = string.Format("{0} @ {1}", Reference.Position, code.Title);
                IsActive = active;
            }
            /// <summary>
            /// The Uri overloads reject null explicitly and build the title from the URI through
            /// GetEndpointTitle.
            /// </summary>
            public CodeReferenceBreakpoint(Uri uri, int lineNo, bool active = true)
            {
                if (uri is null) throw new ArgumentNullException(nameof(uri));
                Reference = new CodeReference(uri, new TextPosition(lineNo));
                Title = string.Format("{0} @ {1}", Reference.Position, uri.GetEndpointTitle());
                IsActive = active;
            }
            public CodeReferenceBreakpoint(Uri uri, int lineNo, int columnNo, bool active = true)
            {
                if (uri is null) throw new ArgumentNullException(nameof(uri));
                Reference = new CodeReference(uri, new TextPosition(lineNo, columnNo));
                Title = string.Format("{0} @ {1}", Reference.Position, uri.GetEndpointTitle());
                IsActive = active;
            }
            public CodeReferenceBreakpoint(Uri uri, TextPosition position, bool active = true)
            {
                if (uri is null) throw new ArgumentNullException(nameof(uri));
                Reference = new CodeReference(uri, position);
                Title = string.Format("{0} @ {1}", Reference.Position, uri.GetEndpointTitle());
                IsActive = active;
            }
            /// <summary>
            /// The reference is taken as is; its URI supplies the title through GetEndpointTitle.
            /// </summary>
            public CodeReferenceBreakpoint(CodeReference reference, bool active = true)
            {
                Reference = reference;
                Title = string.Format("{0} @ {1}", Reference.Position, reference.Uri.GetEndpointTitle());
                IsActive = active;
            }

        #endregion

        /// <summary>
        /// Acquires new breakpoint with an active boolean being the same as this breakpoint.
        /// </summary>
        public CodeReferenceBreakpoint With(ICode code) => new CodeReferenceBreakpoint(code, Reference.Position, IsActive);
        /// <summary>
        /// Same as the ICode overload, but the new title comes from the URI, and a null URI throws
        /// ArgumentNullException.
        /// </summary>
        public CodeReferenceBreakpoint With(Uri uri) => new CodeReferenceBreakpoint(uri, Reference.Position, IsActive);

        #region IDebugBreakpoint
        /// <summary>
        /// Only the references are compared, so frames of any event kind match, and IsActive is not
        /// consulted here.
        /// </summary>
        public override bool Matches(ExecFrame frame)
        {
            return Reference.Equals(frame.Reference);
        }
        #endregion

        #region IEquatable<CodeReferenceBreakpoint>
        public bool Equals(CodeReferenceBreakpoint other)
        {
            if (other == null) return false;
            return Reference.Equals(other.Reference);
        }
        #endregion

        public override bool Equals(DebugBreakpoint other) => Equals(other as CodeReferenceBreakpoint);
        #region Object
        public override bool Equals(object obj) => Equals(obj as CodeReferenceBreakpoint);
        /// <summary>
        /// The hash uses the reference alone, consistent with Equals, which also ignores the title
        /// and active state.
        /// </summary>
        public override int GetHashCode() => Reference.GetHashCode();
        #endregion

        #region ISerializable
        public override void Read(IReader reader)
        {
            base.Read(reader);
            // A missing key leaves Reference at CodeReference.Empty; Title is not recomputed from
            // the reference that was read.
            if (reader.TryRead("reference", out CodeReference reference)) Reference = reference;
        }
        public override void Write(IWriter writer)
        {
            base.Write(writer);
            if (Reference != CodeReference.Empty) writer.Write("reference", Reference);
        }
        #endregion
    }
}
