/*
 * Disposable storage backed by a file path, loading and storing StorageData.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
    public interface IStageStorage : IStorageTemplate, IDisposable
    {
        string FilePath { get; }

        StorageData Data { get; }

        StorageData Load();
        void Store(StorageData Data);
    }
}
