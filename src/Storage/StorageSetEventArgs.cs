/*
 * Event data for a storage being replaced; it passes the previous storage to the generic
 * property-set base.
 */
namespace Rhino.Runtime.Code.Storage
{
  public class StorageSetEventArgs: PropertySetEventArgs<IStorage>
  {
    public StorageSetEventArgs(IStorage prev)
      : base(prev)
    {
    }
  }
}
