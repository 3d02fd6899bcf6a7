/*
 * Describes an object with two persistence layers. A stage is handled through Stage and the
 * UnStage overloads with a StageStorage. A storage is handled through Load, Store, Restore and
 * Unstore, each also offered as a Try form returning a bool. IStorableSerializer turns a storable
 * into StorageData for a StorableSerializerContext and reads it back against a StorageState.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
    /// <summary>
    /// StorageStatus.Current is 2, while StageStatus.Current is 0, so the two enums cannot be
    /// matched by numeric value.
    /// </summary>
    public enum StorageStatus { NotStored, Expired, Current }

    public enum StageStatus { Current, Expired }

    public enum StorableSerializerContext { Stage, StageSignatureCheck, Store, StorageSignatureCheck }

    public interface IStorable
    {
        StageStorage StageStorage { get; }
        StageStatus StoredStageStatus { get; }
        void Stage();
        void UnStage(StageStorage stageStorage);
        void UnStage(Uri stageStorageUri);
        void UnStage();

        bool HasStorage { get; }
        IStorage Storage { get; }
        StorageStatus StoredStatus { get; }
        void Load();
        void Load(IStorage storage);
        void Restore(StorageState storageState);
        void Store();
        void Store(IStorage storage);
        void Unstore();

        bool TryLoad();
        bool TryLoad(IStorage storage);
        bool TryRestore(StorageState storageState);
        bool TryStore();
        bool TryStore(IStorage storage);
        bool TryUnstore();

    }

    public interface IStorableSerializer<TStorable> where TStorable : IStorable
    {
        StorageData Write(TStorable storable, StorageState currentState, StorableSerializerContext context);
        void Read(TStorable storable, StorageState currentState);
    }
}
