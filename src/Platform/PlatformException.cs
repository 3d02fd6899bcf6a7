/*
 * Exception type for platform errors, passing the three standard Exception constructors straight
 * through.
 */
using System;

namespace Rhino.Runtime.Code.Platform {
  public class PlatformException : Exception {
    public PlatformException() : base() { }
    public PlatformException(string message) : base(message) { }
    public PlatformException(string message, Exception inner) : base(message, inner) { }
  }
}
