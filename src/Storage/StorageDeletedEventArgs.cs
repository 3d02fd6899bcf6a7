/*
 * Event data for a deleted storage; it carries no values.
 */
namespace Rhino.Runtime.Code.Storage
{
  public class StorageDeletedEventArgs : StorageEventArgs
  {
    public StorageDeletedEventArgs()
    { }
  }
}
