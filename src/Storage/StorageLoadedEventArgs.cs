/*
 * Event data for a loaded storage; it carries no values.
 */
namespace Rhino.Runtime.Code.Storage
{
  public class StorageLoadedEventArgs : StorageEventArgs
  {
    public StorageLoadedEventArgs()
    { }
  }
}
