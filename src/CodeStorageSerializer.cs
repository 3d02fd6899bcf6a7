/*
 * Adapts typed serializers for one Code subclass to the untyped storage interfaces. Subclasses
 * implement the three typed abstract members, and the explicit interface methods forward to them.
 * Before forwarding, those methods check that the given Code is a TCode and throw
 * ArgumentTypeException when it is not.
 */
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  public abstract class CodeStorageSerializer<TCode, TCodeState> : ICodeStorageSerializer, IStorableSerializer<Code>
    where TCode : Code
    where TCodeState : CodeState
  {
    public abstract StorageData Write(TCode code, StorageState currentState, StorableSerializerContext context);
    /// <summary>
    /// Builds a state from stored data and the given code; the interface version returns the result
    /// as a plain CodeState.
    /// </summary>
    public abstract TCodeState Read(StorageState currentState, ICode code);
    public abstract void Read(TCode code, StorageState currentState);

    StorageData IStorableSerializer<Code>.Write(Code code, StorageState currentState, StorableSerializerContext context)
    {
      if (code is TCode typed)
        return Write(typed, currentState, context);

      throw new ArgumentTypeException(nameof(code), typeof(TCode));
    }

    CodeState ICodeStorageSerializer.Read(StorageState currentState, ICode code)
    {
      return Read(currentState, code);
    }

    void IStorableSerializer<Code>.Read(Code code, StorageState currentState)
    {
      if (code is TCode typed)
      {
        Read(typed, currentState);
        return;
      }
      throw new ArgumentTypeException(nameof(code), typeof(TCode));
    }
  }
}
