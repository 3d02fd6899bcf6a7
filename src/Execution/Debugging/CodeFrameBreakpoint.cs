/*
 * Implements a breakpoint that fires when execution enters one particular frame. It matches only
 * Call events whose frame id equals the stored one. Two such breakpoints are equal exactly when
 * their frame ids are equal. Besides the base breakpoint data, only the frame id is persisted,
 * under the key frameId, and only when it is not ExecFrameId.Empty.
 */
using System;
using System.Runtime.Serialization;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Execution.Debugging
{
	public sealed class CodeFrameBreakpoint : DebugBreakpoint, IEquatable<CodeFrameBreakpoint>
	{
		public ExecFrameId FrameId { get; private set; } = ExecFrameId.Empty;

		[DataConstructor]
		private CodeFrameBreakpoint() { }
		public CodeFrameBreakpoint(ExecFrameId frameId)
		{
			if (frameId is null) throw new ArgumentNullException(nameof(frameId));
			FrameId = frameId;
		}

		#region IDebugBreakpoint
		public override bool Matches(ExecFrame other)
		{
			// Line, Return and Exception events inside the same frame never match this breakpoint.
			return other.Event == ExecEvent.Call && FrameId.Equals(other.FrameId);
		}
		#endregion

		#region IEquatable<CodeFrameBreakpoint>
		public bool Equals(CodeFrameBreakpoint other)
		{
			if (other == null) return false;
			return FrameId.Equals(other.FrameId);
		}
		#endregion

		public override bool Equals(DebugBreakpoint other) => Equals(other as CodeFrameBreakpoint);
		#region Object
		public override bool Equals(object obj) => Equals(obj as CodeFrameBreakpoint);
		public override int GetHashCode() => FrameId.GetHashCode();
		public override string ToString()
		{
			return FrameId.Name;
		}
		#endregion

		#region ISerializable
		public override void Read(IReader reader)
		{
			base.Read(reader);
			// A missing key leaves FrameId at ExecFrameId.Empty from the property initializer.
			if (reader.TryReadString("frameId", out string frameId)) FrameId = new ExecFrameId(frameId);
		}
		public override void Write(IWriter writer)
		{
			base.Write(writer);
			if (FrameId != ExecFrameId.Empty) writer.WriteString("frameId", FrameId.Name);
		}
		#endregion
	}
}
