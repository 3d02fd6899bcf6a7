/*
 * Abstract base for package event data; its protected constructor lets only subclasses create
 * instances.
 */
using System;

namespace Rhino.Runtime.Code.Environments
{
  public abstract class PackageEventArgs : EventArgs
  {

    protected PackageEventArgs()
    { }
  }
}
