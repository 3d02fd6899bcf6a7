/*
 * Base for filters that judge storage by its content: matching a storage loads it and tests the
 * loaded data with the abstract data overload.
 */
namespace Rhino.Runtime.Code.Storage
{
  public abstract class StorageDataFilter: StorageFilter
  {
    public const int MAX_LINES = 32;

    public abstract bool Matches(StorageData data);

    public override bool Matches(IStorage storage) => Matches(storage.Load().Data);
  }
}
