/*
 * Signals a converter used in the wrong direction; the static assert helpers throw it, naming the
 * converter's Id, when the direction does not match.
 */
namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Exception thrown when param converter is invalid
	/// </summary>
	public class ParamConverterException : ExecuteException
	{
		public static void AssertIncoming(IParamValueConverter converter, ConvertDirection direction)
		{
			// The converter is only read to build the message, so it is dereferenced only when the
			// check fails.
			if (direction != ConvertDirection.Incoming)
				throw new ParamConverterException(converter.Id.Name + " can only be used as input converter");
		}

		public static void AssertOutgoing(IParamValueConverter converter, ConvertDirection direction)
		{
			if (ConvertDirection.Outgoing != direction)
				throw new ParamConverterException(converter.Id.Name + " can only be used as output converter");
		}

		public ParamConverterException(string message)
			: base(message) { }
	}
}
