using System;
using Rhino.Runtime.Code.Display;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Param value collection converter
	/// </summary>
	/// <typeparam name="TTarget">The type of collection to convert to</typeparam>
	/// <typeparam name="TElement">The type of element in the collection</typeparam>
	public abstract class ParamValueCollectionConverter<TTarget, TElement> : ParamValueConverter<TTarget>, IParamValueCollectionConverter
	{
		public ParamType ElementType { get; protected set; } = ParamType.Any;

		protected ParamValueCollectionConverter(ParamConverterIdentity id)
			: base(id) { ElementType = new ParamType<TElement>(); }
	}

	/// <summary>
	/// Param collection converter
	/// </summary>
	public abstract class ParamValueCollectionConverter : ParamValueConverter, IParamValueCollectionConverter
	{
		public ParamType ElementType { get; protected set; } = ParamType.Any;

		protected ParamValueCollectionConverter(ParamConverterIdentity id, ParamType targetType, ParamType elementType)
			: base(id, targetType)
		{
			if (elementType == null)
				throw new ArgumentNullException("elementType");

			ElementType = elementType;
		}
	}
}
