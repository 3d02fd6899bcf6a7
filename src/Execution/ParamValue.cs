using System;
using System.Reflection;
using System.Collections;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Parameter value container
	/// </summary>
	public class ParamValue : IEquatable<ParamValue>
	{
		public static string GetValueRepr(object v)
		{
			if (v == null)
				return "null";

			var coll = v as ICollection;
			if (coll != null)
				return string.Format("{0} Item(s)", coll.Count);

			return v.ToString();
		}

		public IParamValueConverter Converter { get; set; }
		public object Value { get; private set; } = Missing.Value;

		public bool ConverterCanMarsh
		{
			get { return Converter is IParamValueMarshaller; }
		}

		public bool CanMarsh { get; } = true;
		public bool CanReset { get; } = true;

		/// <summary>
		/// Initialize paramater value container
		/// </summary>
		/// <param name="canMarsh">Whether or not the value can be marshalled on conversion</param>
		/// <param name="canReset">Whether or not the value can be reset</param>
		public ParamValue(bool canMarsh = true, bool canReset = true)
		{
			ResetValue();
			CanMarsh = canMarsh;
			CanReset = canReset;
		}

		/// <summary>
		/// Initialize paramater value container
		/// </summary>
		/// <param name="value">Value of the parameter</param>
		/// <param name="canMarsh">Whether or not the value can be marshalled on conversion</param>
		/// <param name="canReset">Whether or not the value can be reset</param>
		public ParamValue(object value, bool canMarsh = true, bool canReset = true)
		{
			ResetValue(value);
			CanMarsh = canMarsh;
			CanReset = canReset;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="paramValue">Parameter value to copy</param>
		/// <param name="canMarsh">Whether or not the value can be marshalled on conversion</param>
		/// <param name="canReset">Whether or not the value can be reset</param>
		public ParamValue(ParamValue paramValue, bool canMarsh = true, bool canReset = true)
			: this(paramValue.Value, canMarsh, canReset) { Converter = paramValue.Converter; }

		/// <summary>
		/// Copy constructor with new value
		/// </summary>
		/// <param name="paramValue">Parameter value container to copy</param>
		/// <param name="value">Value of the parameter</param>
		/// <param name="canMarsh">Whether or not the value can be marshalled on conversion</param>
		/// <param name="canReset">Whether or not the value can be reset</param>
		public ParamValue(ParamValue paramValue, object value, bool canMarsh = true, bool canReset = true)
			: this(value, canMarsh, canReset) { Converter = paramValue.Converter; }

		public bool TryConvert(ConvertDirection direction, bool resetOnError)
		{
			try { Convert(direction, resetOnError); return true; }
			catch { }
			return false;
		}

		public bool TryConvert(string paramName, ConvertDirection direction, bool resetOnError)
		{
			try { Convert(paramName, direction, resetOnError); return true; }
			catch { }
			return false;
		}

		public void Convert(string paramName, ConvertDirection direction, bool resetOnError)
		{
			ConvertValue(direction, resetOnError, paramName);
		}

		public void Convert(ConvertDirection direction, bool resetOnError)
		{
			ConvertValue(direction, resetOnError);
		}

		void ConvertValue(ConvertDirection direction, bool resetOnError, string name = null)
		{
			if (Converter == null)
				return;

			if (Value == Missing.Value)
				return;

			try
			{
				object castValue;
				if (Converter.Cast(direction, Value, out castValue))
				{
					Value = castValue;
					return;
				}
			}
			catch (ParamConvertException ex)
			{
				if (resetOnError)
					Value = Missing.Value;
				if (String.IsNullOrEmpty(name))
					throw;
				else
					throw new ParamConvertException(name, ex.FromTypeName, ex.ToTypeName);
			}
			catch (Exception)
			{
				ParamConvertException castException;
				if (String.IsNullOrEmpty(name))
					castException = new ParamConvertException(this);
				else
					castException = new ParamConvertException(name, this);
				if (resetOnError)
					Value = Missing.Value;
				throw castException;

			}

			ParamConvertException convertException;
			if (String.IsNullOrEmpty(name))
				convertException = new ParamConvertException(this);
			else
				convertException = new ParamConvertException(name, this);

			if (resetOnError)
				Value = Missing.Value;
			throw convertException;
		}

		public bool TryMarsh(ILanguage language, ConvertDirection direction, bool resetOnError)
		{
			try { Marsh(language, direction, resetOnError); return true; }
			catch { }
			return false;
		}

		public bool TryMarsh(ILanguage language, string paramName, ConvertDirection direction, bool resetOnError)
		{
			try { Marsh(language, paramName, direction, resetOnError); return true; }
			catch { }
			return false;
		}
		
		public void Marsh(ILanguage language, string paramName, ConvertDirection direction, bool resetOnError)
		{
			MarshValue(language, direction, resetOnError, paramName);
		}

		public void Marsh(ILanguage language, ConvertDirection direction, bool resetOnError)
		{
			MarshValue(language, direction, resetOnError);
		}

		void MarshValue(ILanguage language, ConvertDirection direction, bool resetOnError, string name = null)
		{
			if (language == null)
				throw new ParamConverterException("language can not be null when marshalling values");

			if (Value == Missing.Value)
				return;

			try
			{
				if (CanMarsh && language.Runtime.CanMarsh)
					Value = language.Runtime.Marsh(direction, Value);
			}
			catch (ParamConvertException pcEx)
			{
				if (resetOnError)
					Value = Missing.Value;
				if (String.IsNullOrEmpty(name))
					throw;
				else
					throw new ParamConvertException(name, pcEx.FromTypeName, pcEx.ToTypeName);
			}
			catch (Exception)
			{
				if (resetOnError)
					Value = Missing.Value;
				if (String.IsNullOrEmpty(name))
					throw new ParamConvertException(this);
				else
					throw new ParamConvertException(name, this);
			}
		}

		public void ResetValue(object value)
		{
			if (CanReset)
				Value = value;
		}

		public void ResetValue()
		{
			if (CanReset)
				Value = Missing.Value;
		}

		#region Operator Overloads

		public static bool operator !=(ParamValue left, ParamValue right)
		{
			return !(left == right);
		}

		public static bool operator ==(ParamValue left, ParamValue right)
		{
			if (left is null)
				return right is null;
			return left.Equals(right);
		}

		public bool Equals(ParamValue other)
		{
			if (other is null)
				return false;
			return object.Equals(Value, other.Value);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ParamValue);
		}

		public override int GetHashCode()
		{
			if (Value == null)
				return 0;
			return Value.GetHashCode();
		}

		#endregion
	}
}
