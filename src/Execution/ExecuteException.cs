/*
 * Base exception for code execution errors, with an optional source position and an optional
 * replacement stack trace text; the constructor overloads set any mix of message, stack trace,
 * position and inner exception.
 */
using System;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Execution
{
	public class ExecuteException : CodeException
	{
		/// <summary>
		/// Stays TextPosition.None unless a constructor taking a position sets it.
		/// </summary>
		public TextPosition Position { get; } = TextPosition.None;

		private readonly string _stackTrace;
		public override string StackTrace
		{
			get
			{
				// A non-empty stack trace given to a constructor replaces the runtime trace; a
				// null or empty one falls back to the base property.
				if (!String.IsNullOrEmpty(_stackTrace))
					return _stackTrace;

				return base.StackTrace;
			}
		}

		public ExecuteException(string message)
			: base(message) { }

		public ExecuteException(string message, string stackTrace)
			: base(message) { _stackTrace = stackTrace; }

		public ExecuteException(string message, TextPosition position)
			: base(message) { Position = position; }

		public ExecuteException(string message, string stackTrace, TextPosition position)
			: base(message) { _stackTrace = stackTrace; Position = position; }

		public ExecuteException(string message, Exception inner)
			: base(message, inner) { }

		public ExecuteException(string message, string stackTrace, Exception inner)
			: base(message, inner) { _stackTrace = stackTrace; }

		public ExecuteException(string message, TextPosition position, Exception inner)
			: base(message, inner) { Position = position; }

		public ExecuteException(string message, string stackTrace, TextPosition position, Exception inner)
			: base(message, inner) { _stackTrace = stackTrace; Position = position; }

		/// <summary>
		/// The message is read from inner, so inner must not be null.
		/// </summary>
		public ExecuteException(Exception inner)
			: base(inner.Message, inner) { }

		public ExecuteException(TextPosition position, Exception inner)
			: base(inner.Message, inner) { Position = position; }

		public override string ToString()
		{
			// Only the supplied trace text is returned, without the type name or message that the
			// base ToString adds.
			if (!String.IsNullOrEmpty(_stackTrace))
				return _stackTrace;

			return base.ToString();
		}
	}
}
