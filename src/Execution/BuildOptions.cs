/*
 * Holds the build kind, context options and the set of compile guards for a build. The guards are
 * filled at construction from the build kind, the host OS and runtime reported by RhinoCode, and
 * any guards the registered platforms add. The copy constructor copies the guards instead of
 * recomputing them.
 */
using System.Collections.Generic;
using Rhino.Runtime.Code.Execution.Roslyn;

namespace Rhino.Runtime.Code.Execution
{
	public class BuildOptions
	{
		public static CompileGuard DEFINE_OS_MACOS { get; } = new CompileGuard("MACOS");

		public static CompileGuard DEFINE_OS_WINDOWS { get; } = new CompileGuard("WINDOWS");

		public static CompileGuard DEFINE_OS_LINUX { get; } = new CompileGuard("LINUX");

		public static CompileGuard DEFINE_OS_UNIX { get; } = new CompileGuard("UNIX");


		public static CompileGuard DEFINE_RUNTIME_NET { get; } = new CompileGuard("NET");

		public static CompileGuard DEFINE_RUNTIME_NETSTANDARD { get; } = new CompileGuard("NETSTANDARD");

		public static CompileGuard DEFINE_RUNTIME_NETFRAMEWORK { get; } = new CompileGuard("NETFRAMEWORK");


		public static CompileGuard DEFINE_DEBUG { get; } = new CompileGuard("DEBUG");

		public BuildKind BuildKind { get; protected set; }

		public ContextOptions Options { get; } = new ContextOptions();

		public CompileGuardCollection CompileGuards { get; }

		public BuildOptions()
		{
			// BuildKind still has its default value here, so the guards are computed for that
			// kind; as this is a virtual call from a base constructor, an override runs before the
			// derived constructor body.
			CompileGuards = new CompileGuardCollection(GetCompileGuards(BuildKind));
		}

		public BuildOptions(BuildKind buildKind)
		{
			BuildKind = buildKind;
			CompileGuards = new CompileGuardCollection(GetCompileGuards(BuildKind));
		}

		public BuildOptions(BuildOptions options)
		{
			BuildKind = options.BuildKind;
			Options = new ContextOptions(options.Options);
			// Guards come from the source instance, so removals or additions made to it carry over
			// without calling GetCompileGuards.
			CompileGuards = new CompileGuardCollection(options.CompileGuards);
		}

		/// <summary>
		/// Runs lazily as an iterator and is only evaluated when the CompileGuardCollection
		/// constructor enumerates it. Guards come in order debug, OS, runtime, then platform
		/// guards. An OS or runtime value with no case adds nothing, and a later guard whose
		/// identifier is already present is dropped by the collection's set.
		/// </summary>
		protected virtual IEnumerable<CompileGuard> GetCompileGuards(BuildKind buildKind)
		{
			if (BuildKind.Debug == buildKind)
				yield return DEFINE_DEBUG;

			switch (RhinoCode.TargetOS)
			{
				case TargetOS.macOS:
					yield return DEFINE_OS_MACOS;
					break;
				case TargetOS.Windows:
					yield return DEFINE_OS_WINDOWS;
					break;
				case TargetOS.Linux:
					yield return DEFINE_OS_LINUX;
					break;
				case TargetOS.Unix:
					yield return DEFINE_OS_UNIX;
					break;
			}

			switch (RhinoCode.TargetRuntime)
			{
				case TargetRuntime.NETCoreApp:
					yield return DEFINE_RUNTIME_NET;
					break;
				case TargetRuntime.NETStandard:
					yield return DEFINE_RUNTIME_NETSTANDARD;
					break;
				case TargetRuntime.NETFramework:
					yield return DEFINE_RUNTIME_NETFRAMEWORK;
					break;
			}

			foreach (var guard in RhinoCode.Platforms.GetCompileGuards(buildKind))
				yield return guard;
		}
	}
}
