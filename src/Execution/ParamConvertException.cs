/*
 * Reports a failed parameter type conversion and keeps the source and target type names. Every
 * overload turns its inputs into type-name strings and chains to one of two core constructors,
 * which differ only in whether the message names the parameter. Types are rendered with
 * GetTypeRepr and converters through their TypeName. A ParamValue contributes the runtime type of
 * its Value.
 */
using System;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Exception thrown when value can not be casted due to type mismatch
	/// </summary>
	public class ParamConvertException : ExecuteException
	{
		public string FromTypeName { get; }
		public string ToTypeName { get; }

		#region Unnamed

		/// <summary>
		/// A null name shows as "NULL" in the message, while the property keeps the null; for
		/// example (null, "Int32") gives "Type conversion failed from NULL to Int32".
		/// </summary>
		public ParamConvertException(string fromTypeName, string toTypeName)
			: base("Type conversion failed from " + (fromTypeName ?? "NULL") + " to " + (toTypeName ?? "NULL"))
		{
			FromTypeName = fromTypeName;
			ToTypeName = toTypeName;
		}

		public ParamConvertException(string fromTypeName, Type toType)
			: this(fromTypeName, toType?.GetTypeRepr()) { }

		public ParamConvertException(string fromTypeName, IParamValueConverter converter)
			: this(fromTypeName, converter?.TypeName) { }

		public ParamConvertException(Type fromType, Type toType)
			: this(fromType?.GetTypeRepr(), toType?.GetTypeRepr()) { }

		public ParamConvertException(Type fromType, IParamValueConverter converter)
			: this(fromType?.GetTypeRepr(), converter?.TypeName) { }

		/// <summary>
		/// A null Value gives a null source type, so the message reads "from NULL".
		/// </summary>
		public ParamConvertException(ParamValue paramValue, IParamValueConverter converter)
			: this(paramValue.Value?.GetType(), converter) { }

		/// <summary>
		/// The value's own Converter is used as the target; a null Converter gives "to NULL".
		/// </summary>
		public ParamConvertException(ParamValue paramValue)
			: this(paramValue, paramValue.Converter) { }

		#endregion

		#region Named

		public ParamConvertException(string paramName, string fromTypeName, string toTypeName)
			: base("Parameter \"" + paramName + "\" type conversion failed from " + (fromTypeName ?? "NULL") + " to " + (toTypeName ?? "NULL"))
		{
			FromTypeName = fromTypeName;
			ToTypeName = toTypeName;
		}

		public ParamConvertException(string paramName, string fromTypeName, Type toType)
			: this(paramName, fromTypeName, toType?.GetTypeRepr()) { }

		public ParamConvertException(string paramName, string fromTypeName, IParamValueConverter converter)
			: this(paramName, fromTypeName, converter?.TypeName) { }

		public ParamConvertException(string paramName, Type fromType, Type toType)
			: this(paramName, fromType?.GetTypeRepr(), toType?.GetTypeRepr()) { }

		public ParamConvertException(string paramName, Type fromType, IParamValueConverter converter)
			: this(paramName, fromType?.GetTypeRepr(), converter?.TypeName) { }

		public ParamConvertException(string paramName, ParamValue paramValue, IParamValueConverter converter)
			: this(paramName, paramValue.Value?.GetType(), converter) { }

		public ParamConvertException(string paramName, ParamValue paramValue)
			: this(paramName, paramValue, paramValue.Converter) { }

		#endregion
	}
}
