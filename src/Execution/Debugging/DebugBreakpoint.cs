/*
 * Defines the abstract breakpoint base, which carries a title and an active flag and stores them
 * under "title" and "active". A nested serializer writes a "type" tag, "reference" or "frame",
 * next to the concrete breakpoint, so reading can rebuild the right subclass. Subclasses supply
 * equality and the frame match test used while tracing.
 */
using System;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Execution.Debugging
{
    [DataSerializer(typeof(BreakPointSerializer))]
    public abstract class DebugBreakpoint : IEquatable<DebugBreakpoint>, ISerializable
    {
        private sealed class BreakPointSerializer : DataSerializer<DebugBreakpoint>
        {
            public override bool TryWrite(IWriter writer, DebugBreakpoint data)
            {
                switch (data)
                {
                    // Any subclass other than these two makes TryWrite return false, so this
                    // serializer writes nothing for it.
                    case CodeReferenceBreakpoint cr:
                        writer.WriteString("type", "reference");
                        writer.Write("breakpoint", cr);
                        return true;
                    case CodeFrameBreakpoint cf:
                        writer.WriteString("type", "frame");
                        writer.Write("breakpoint", cf);
                        return true;
                    default:
                        return false;
                }
            }

            public override bool TryRead(IReader reader, out DebugBreakpoint data)
            {
                data = null;

                // A missing or unrecognized "type" tag leaves data null and returns false. A known
                // tag returns true only if the nested "breakpoint" entry reads back non-null.
                if (reader.TryReadString("type", out var type))
                {
                    switch (type)
                    {
                        case "reference":
                            if (reader.TryRead("breakpoint", out CodeReferenceBreakpoint cr))
                                data = cr;
                            return data != null;
                        case "frame":
                            if (reader.TryRead("breakpoint", out CodeFrameBreakpoint cf))
                                data = cf;
                            return data != null;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Breakpoints start active. Outside Read, only this assembly can change the flag, through
        /// the internal setter of IsActive.
        /// </summary>
        private bool _isActive = true;

        public string Title { get; protected set; }

        public bool IsActive
        {
            get { return _isActive; }
            internal set { _isActive = value; }
        }

        [DataConstructor]
        protected DebugBreakpoint() { }

        /// <summary>
        /// Absent keys keep the current values, so a breakpoint read without "active" stays active.
        /// </summary>
        public virtual void Read(IReader reader)
        {
            if (reader.TryReadString("title", out var title))
                Title = title;

            if (reader.TryReadBoolean("active", out var active))
                _isActive = active;
        }

        public virtual void Write(IWriter writer)
        {
            writer.WriteString("title", Title);
            writer.WriteBoolean("active", _isActive);
        }

        public abstract bool Equals(DebugBreakpoint other);

        public abstract bool Matches(ExecFrame frame);
    }
}
