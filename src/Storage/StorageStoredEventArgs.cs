/*
 * Event data for a store operation; it carries no values.
 */
namespace Rhino.Runtime.Code.Storage
{
  public class StorageStoredEventArgs : StorageEventArgs
  {
    public StorageStoredEventArgs()
    { }
  }
}
