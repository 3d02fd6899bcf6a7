using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Rhino.Runtime.Code.Environments
{
  /// <summary>
  /// Used to manage virtual environments
  /// </summary>
	public abstract class VirtualEnvirons<TEnviron> : IVirtualEnvirons<TEnviron>, IVirtualEnvirons, IEnvirons
  where TEnviron : IEnviron
  {
    public abstract TEnviron Default { get; }

    /// <summary>
    /// Query the list of all environments
    /// </summary>
    /// <returns>The available <typeparamref name="TEnviron"/> environments.</returns>
    public abstract IEnumerable<TEnviron> QueryEnvirons();

    /// <summary>
    /// Creates an environment with the given name
    /// </summary>
    /// <param name="name">The name for the new environment</param>
    public abstract TEnviron CreateEnviron(string name);

    /// <summary>
    /// Deletes the given environment
    /// </summary>
    /// <param name="environ">The environment to delete</param>
    public abstract bool DeleteEnviron(TEnviron environ);

    #region IVirtualEnvirons

    IEnviron IEnvirons.Default => Default;

    IEnumerable<IEnviron> IVirtualEnvirons.QueryEnvirons()
    {
      return QueryEnvirons().Cast<IEnviron>();
    }

    IEnviron IVirtualEnvirons.CreateEnviron(string name)
    {
      return CreateEnviron(name);
    }

    bool IVirtualEnvirons.DeleteEnviron(IEnviron environ)
    {
      if (environ is TEnviron tenv)
        return DeleteEnviron(tenv);
      throw new WrongEnvironTypeException($"Environ is not of type {typeof(TEnviron)}");
    }

    #endregion
  }
  [Serializable]
  public class WrongEnvironTypeException : Exception
  {
    public WrongEnvironTypeException()
    { }

    public WrongEnvironTypeException(string message) : base(message)
    { }

    public WrongEnvironTypeException(string message, Exception inner) : base(message, inner)
    { }

    protected WrongEnvironTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
    { }
  }
}
