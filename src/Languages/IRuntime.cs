/*
 * Describes a language runtime that is also a package environment: it has a settable culture, a
 * mutable ICollection of compile references, AddPackage, Reload, Reset and access to generated
 * assemblies. Marsh takes a ConvertDirection and an object, and two factories create list
 * marshallers, one with an item converter.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages
{
    public interface IRuntime : IPackageEnviron
    {
        CultureInfo CurrentCulture { get; set; }
        ICollection<CompileReference> References { get; }
        string AddPackage(RuntimePackage package);
        void Reload();
        void Reset();
        IEnumerable<Assembly> GetGeneratedAssemblies();
        bool CanMarsh { get; }
        bool CanMarshLists { get; }
        object Marsh(ConvertDirection direction, object data);
        IParamValueMarshaller CreateListMarshaller();
        IParamValueMarshaller CreateListMarshaller(IParamValueConverter itemConverter);
    }
}
