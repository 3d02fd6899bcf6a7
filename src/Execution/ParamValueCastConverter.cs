/*
 * Converters that succeed only when the input's runtime type is already assignable to the target
 * type, passing the same object through unchanged; both forms ignore the direction.
 */
using System;
using Rhino.Runtime.Code.Display;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Param value cast converter
	/// </summary>
	/// <typeparam name="TTarget">The type of variable to cast to</typeparam>
	public abstract class ParamValueCastConverter<TTarget> : ParamValueConverter<TTarget>
	{
		public ParamValueCastConverter(ParamConverterIdentity id)
			: base(id) { }

		public override bool Cast(ConvertDirection direction, object data, out object target)
		{
			target = null;

			// A null input fails and leaves target null.
			if (data == null)
				return false;

			if (TargetType.Type.IsAssignableFrom(data.GetType()))
			{
				target = data;
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Param cast converter
	/// </summary>
	public abstract class ParamValueCastConverter : ParamValueConverter
	{
		public ParamValueCastConverter(ParamConverterIdentity id, ParamType paramType)
			: base(id, paramType) { }

		public override bool Cast(ConvertDirection direction, object data, out object target)
		{
			target = null;

			if (data == null)
				return false;

			// For example, an int fails for a double target, because no numeric conversion is
			// tried.
			if (TargetType.Type.IsAssignableFrom(data.GetType()))
			{
				target = data;
				return true;
			}

			return false;
		}
	}
}
