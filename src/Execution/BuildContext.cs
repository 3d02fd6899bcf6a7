/*
 * Carries the settings for a single build on top of the inherited build kind, options and compile
 * guards. These settings are a context identity, a cache policy, saved storage state, progress
 * reporting and optional timing. Timing goes through a PerfMonitor that exists only while metrics
 * collection is on.
 */
using System;
using System.Collections.Immutable;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Execution
{
	public class BuildContext : BuildOptions, IDisposable
	{
		protected internal PerfMonitor Profiler;

		/// <summary>
		/// Builds a version whose third part is the whole days elapsed since a fixed base day and
		/// whose fourth is seconds since midnight halved, e.g. at 10:00:00 the fourth part is 36000
		/// / 2 = 18000.
		/// </summary>
		public static Version GetVersionFromTimeStamp(int major, int minor)
		{
			var releaseDate = new DateTime(2000, 1, 1);
			var now = DateTime.Now;

			var days = (int)(now - releaseDate).TotalDays;
			var secs = (int)(now.TimeOfDay.TotalSeconds / 2);

			return new Version(major, minor, days, (int)secs);
		}

		public bool SaveCode { get; set; } = false;

		public StorageState StorageState { get; set; }

		public ContextIdentity Id { get; protected set; } = ContextIdentity.Empty;

		public CachePolicy CachePolicy { get; set; } = CachePolicy.CacheUnique;

		/// <summary>
		/// Flag for returning a Context with Profile of an action performed during
		/// Build process.
		/// </summary>
		public bool CollectPerformanceMetrics
		{
			get { return Profiler != null; }
			// Turning this on always creates a fresh PerfMonitor, so setting true again discards
			// any timings already recorded.
			set { Profiler = value ? new PerfMonitor() : null; }
		}

		public TimeSpan LastBuildTimeSpan
		{
			get
			{
				// Gives zero when metrics are off or no span was recorded for the build step.
				if (CollectPerformanceMetrics && Profiler.TryGetTimeSpan(BUILD_STEP, out TimeSpan span))
					return span;
				return TimeSpan.Zero;
			}
		}

		public ContextProgressReporter ProgressReporter { get; set; }

		internal const int BUILD_STEP = 0;

		public BuildContext()
			: this(BuildKind.Run)
		{ }

		public BuildContext(string name)
			: this(BuildKind.Run, name)
		{ }

		public BuildContext(ContextIdentity contextId)
			: this(BuildKind.Run, contextId)
		{ }

		public bool RestorePackages { get; set; } = true;
	
		public BuildContext(BuildKind buildKind)
			: base(buildKind)
		{
			// The cast picks the string overload of the ContextIdentity constructor, passing a
			// null name.
			Id = new ContextIdentity((string)null);
		}

		public BuildContext(BuildKind buildKind, string name)
			: base(buildKind)
		{
			Id = new ContextIdentity(name);
		}

		public BuildContext(BuildKind buildKind, ContextIdentity contextId)
			: base(buildKind)
		{
			Id = contextId;
		}

		public void Rename(string name)
		{
			Id = new ContextIdentity(name);
		}

		public void Rename(ContextIdentity contextId)
		{
			// Unlike the string overload, this rejects null so Id is never left null.
			Id = contextId ?? throw new ArgumentNullException(nameof(contextId));
		}

		public void ResetMetrics()
		{
			// Does nothing when metrics collection is off.
			Profiler?.Reset();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{ }
	}
}
