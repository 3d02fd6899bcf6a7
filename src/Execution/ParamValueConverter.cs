using System;
using Rhino.Runtime.Code.Display;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Param value converter
	/// </summary>
	public abstract class ParamValueConverter : IParamValueConverter
	{
		public ParamConverterIdentity Id { get; }
		public ParamType TargetType { get; protected set; } = ParamType.Any;
		public ImageSet Image { get; protected set; } = ImageSet.Empty;
		public string Category { get; protected set; } = string.Empty;
		public string Description { get; protected set; } = string.Empty;
		public string TypeName { get; protected set; } = ParamType.Any.Name;

		/// <summary>
		/// Initialize param converter
		/// </summary>
		/// <param name="id">Converter identifier</param>
		/// <param name="targetType">Target destination type</param>
		protected ParamValueConverter(ParamConverterIdentity id, ParamType targetType)
		{
			if (id == null)
				throw new ArgumentNullException("id");

			Id = id;
			TargetType = targetType;
			TypeName = TargetType.Name;
		}

		public abstract bool Cast(ConvertDirection direction, object data, out object target);
	}

	/// <summary>
	/// Param value converter
	/// </summary>
	/// <typeparam name="TTarget">Target type to convert to</typeparam>
	public abstract class ParamValueConverter<TTarget> : ParamValueConverter
	{
		protected ParamValueConverter(ParamConverterIdentity id)
			: base(id, new ParamType<TTarget>()) { }
	}
}
