/*
 * A ParamType that keeps an assembly name and a type name and resolves the runtime Type lazily.
 * Resolution happens on the first read of its Type property, through Type.GetType with "TypeName,
 * AssemblyName". Serialization stores the two names, not a resolved type.
 */
using System;
using System.Reflection;

using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Environments;

namespace Rhino.Runtime.Code
{
  public class ParamDeferredType : ParamType
  {
    private bool _ready;

    public string AssemblyName { get; protected set; } = string.Empty;
    /// <summary>
    /// The default type name is ParamType.Any's FullName, the representation of object.
    /// </summary>
    public string TypeName { get; protected set; } = Any.FullName;

    /// <summary>
    /// This property hides the base Type rather than overriding it, so code that holds the object
    /// as a ParamType reads the base value, which is typeof(object) until this getter has run.
    /// </summary>
    public new Type Type
    {
      get
      {
        // Resolution is tried only once; when Type.GetType returns null, that null is cached and
        // returned on every later read.
        if (!_ready)
        {
          base.Type = Type.GetType($"{TypeName}, {AssemblyName}");
          _ready = true;
        }

        return base.Type;
      }
    }

    #region Constructors
    public ParamDeferredType()
    {
    }

    public ParamDeferredType(string assemblyName, string typeName)
    {
      AssemblyName = assemblyName;
      TypeName = typeName;
    }

    /// <summary>
    /// Only the names are copied, so the copy resolves its own Type on first access.
    /// </summary>
    public ParamDeferredType(ParamDeferredType deferredType)
    {
      AssemblyName = deferredType.AssemblyName;
      TypeName = deferredType.TypeName;
    }
    #endregion

    #region Serialization
    public override void Read(IReader reader)
    {
      TypeName = reader.ReadString("name");
      AssemblyName = reader.ReadString("assembly");
    }

    public override void Write(IWriter writer)
    {
      writer.WriteString("name", TypeName);
      writer.WriteString("assembly", AssemblyName);
    }
    #endregion
  }
}
