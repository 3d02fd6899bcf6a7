/*
 * Abstract base for storage event data; only subclasses can construct it.
 */
using System;

namespace Rhino.Runtime.Code.Storage
{
  public abstract class StorageEventArgs : EventArgs
  {
    protected StorageEventArgs()
    { }
  }
}
