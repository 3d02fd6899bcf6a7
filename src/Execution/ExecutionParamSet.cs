/*
 * Declares the parameter contracts used when running code. IParamSet is a read-only set of Param
 * for one direction, with its own signature. Converters cast a value in a given direction to a
 * target ParamType, and marshallers and collection converters are special kinds of converter.
 * IParamValueSet holds values and converters per parameter, addressed by name or by Param, under a
 * ConvertPolicy. Code.Run calls ConvertAndMarsh with its language on the context's inputs before
 * Execute and on its outputs after.
 */
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Languages;
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Execution
{
    public interface IParamSet
    {
        ConvertDirection Direction { get; }

        IEnumerable<Param> Parameters { get; }

        bool HasParams { get; }
        int Count { get; }

        bool Contains(string paramId);

        bool TryGet(string paramId, out Param param);
        IEnumerable<Param> Except(IParamSet paramSet);

        string Signature { get; }
    }

    public interface IParamValueConverter
    {
        ParamConverterIdentity Id { get; }
        ParamType TargetType { get; }

        /// <summary>
        /// Returns a bool and gives the converted value through target; the direction says which
        /// way the value is going.
        /// </summary>
        bool Cast(ConvertDirection direction, object data, out object target);

        ImageSet Image { get; }

        string Category { get; }
        string Description { get; }
        string TypeName { get; }
    }

    public interface IParamValueMarshaller : IParamValueConverter { }

    public interface IParamValueCollectionConverter : IParamValueConverter
    {
        /// <summary>
        /// Adds the element type, alongside the target type of the collection.
        /// </summary>
        ParamType ElementType { get; }
    }

    public interface IParamValueSet
    {
        ConvertPolicy ConvertPolicy { get; set; }
        bool ResetOnConvertError { get; set; }

        IEnumerable<string> Parameters { get; }

        /// <summary>
        /// Most members come in a name form and a Param form, and many also in a Try form that
        /// returns a bool.
        /// </summary>
        bool Contains(string name);
        bool Contains(Param param);

        object Get(string name);
        object Get(Param param);
        bool TryGet(string name, out object value);
        bool TryGet(Param param, out object value);

        TValue Get<TValue>(string name);
        TValue Get<TValue>(Param param);
        bool TryGet<TValue>(string name, out TValue value);
        bool TryGet<TValue>(Param param, out TValue value);

        void Set(string name);
        void Set(Param param);
        void Set(string name, object value, bool canMarsh, bool canReset);
        void Set(Param param, object value, bool canMarsh, bool canReset);

        bool TrySet(string name, object value, bool canMarsh, bool canReset);
        bool TrySet(Param param, object value, bool canMarsh, bool canReset);

        IParamValueConverter GetConverter(string name);
        IParamValueConverter GetConverter(Param param);
        bool TryGetConverter(string name, out IParamValueConverter converter);
        bool TryGetConverter(Param param, out IParamValueConverter converter);
        bool TryGetConverter<TConverter>(string name, out TConverter converter);
        bool TryGetConverter<TConverter>(Param param, out TConverter converter);

        void SetConverter(string name, IParamValueConverter converter);
        void SetConverter(Param param, IParamValueConverter converter);
        bool TrySetConverter(string name, IParamValueConverter converter);
        bool TrySetConverter(Param param, IParamValueConverter converter);

        void ConvertAndMarsh(ILanguage language);
        void Convert(ConvertPolicy policy, ILanguage language);
        void Convert();

        void Marsh(ILanguage language);

        void Reset();

        void ResetValue(string name);
        void ResetValue(Param param);
        bool TryResetValue(string name);
        bool TryResetValue(Param param);
        void ResetValues();
    }
}
