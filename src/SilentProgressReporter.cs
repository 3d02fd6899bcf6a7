/*
 * Implements IProgress<ProgressReport> by discarding every report it receives.
 */
using System;

namespace Rhino.Runtime.Code
{
  public sealed class SilentProgressReporter : IProgress<ProgressReport>
  {
    public void Report(ProgressReport report) 
    {
      // NOP
    }
  }
}
