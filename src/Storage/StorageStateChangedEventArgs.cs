/*
 * Event data holding the storage state before and after a change.
 */
namespace Rhino.Runtime.Code.Storage
{
  public class StorageStateChangedEventArgs : StorageEventArgs
  {
    public StorageState FromState { get; }

    public StorageState ToState { get; }

    public StorageStateChangedEventArgs(StorageState @from, StorageState to)
    {
      FromState = @from;
      ToState = to;
    }
  }
}
