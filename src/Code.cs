using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
    public delegate void CodeEventHandler(Code code);
    public delegate void CodeEventHandler<TEventArgs>(Code code, TEventArgs args)
        where TEventArgs : EventArgs;

    public interface ICode : ISerializable, IEquatable<ICode>, IComparable<ICode>
    {
        Languages.LanguageSpec LanguageSpec { get; }

        Guid Id { get; }
        string Title { get; }

        string Text { get; }
        Uri Uri { get; }

        string EnvironId { get; }

        IEnumerable<Param> Inputs { get; }
        IEnumerable<Param> Outputs { get; }

        string Signature { get; }
    }

    public interface ICodeStorageSerializer : IStorableSerializer<Code>
    {
        CodeState Read(StorageState currentState, ICode code);
    }
}
