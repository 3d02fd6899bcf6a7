/*
 * Adds up elapsed time per numbered step using one shared stopwatch, and allows steps to nest.
 * BeginStep records the stopwatch reading at entry, and EndStep adds the time since then to that
 * step's running total. The stopwatch runs while any step is open and resets to zero when the last
 * open step ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Rhino.Runtime.Code.Execution
{
  public class PerfMonitor
  {
    private readonly Stopwatch _profiler = new();
    private readonly Dictionary<uint, TimeSpan> _spans = new();
    private readonly Dictionary<uint, TimeSpan> _sums = new();
    private int _steps;

    public virtual void BeginStep(uint step)
    {
      // The reading is taken before the first step starts the stopwatch, so the outermost step
      // begins at zero.
      _spans[step] = _profiler.Elapsed;
      if (_steps == 0)
        _profiler.Start();
      _steps++;
    }

    public virtual void EndStep(uint step)
    {
      if (_spans.ContainsKey(step))
      {
        var span = _profiler.Elapsed - _spans[step];

        if (_sums.ContainsKey(step))
          _sums[step] += span;
        else
          _sums[step] = span;
      }

      _steps--;
      if (_steps == 0)
      {
        _profiler.Stop();
        // Only the stopwatch is reset here; the totals already recorded are kept.
        _profiler.Reset();
      }
    }

    /// <summary>
    /// Clears readings and totals but leaves the open-step count and the stopwatch as they are.
    /// </summary>
    public void Reset()
    {
      _spans.Clear();
      _sums.Clear();
    }

    public TimeSpan GetTimeSpan(uint step)
    {
      return _sums[step];
    }

    public bool TryGetTimeSpan(uint step, out TimeSpan span)
    {
      return _sums.TryGetValue(step, out span);
    }

    public static void ComputeDeviation(
      IEnumerable<TimeSpan> timeSpans,
      out TimeSpan meanTime,
      out TimeSpan stdDev)
    {
      if (timeSpans == null || !timeSpans.Any())
        throw new ArgumentException(
          "The collection of times cannot be null or empty.");

      var listData = timeSpans.Select(time => time.TotalMilliseconds).ToList();
      var mean = listData.Average();
      // Population standard deviation: 10 ms and 20 ms give a mean of 15 ms, squared deviations of
      // 25 each averaging 25, and a deviation of 5 ms.
      var sqrtSum = Math.Sqrt(
        listData.Average(ms => Math.Pow(ms - mean, 2)));
      stdDev = TimeSpan.FromMilliseconds(sqrtSum);
      meanTime = TimeSpan.FromMilliseconds(mean);
    }
  }
}
