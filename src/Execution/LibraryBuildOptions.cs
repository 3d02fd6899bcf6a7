using System.Collections.Generic;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Library build/run options
	/// </summary>
	public class LibraryBuildOptions : BuildOptions
	{
		/// <summary>
		/// Compile guard identifier defining whether or not the script is a library
		/// </summary>
		public static CompileGuard DEFINE_LIBRARY { get; } = new CompileGuard("LIBRARY");

		/// <summary>
		/// Where the build library file would be located on disk (if desired)
		/// </summary>
		public string BuildPath { get; set; } = string.Empty;

		public bool HasBuildPath
		{
			get { return !string.IsNullOrEmpty(BuildPath); }
		}

		/// <summary>
		/// Initialize library build/run options
		/// </summary>
		public LibraryBuildOptions(BuildKind buildKind = BuildKind.Run)
			: base(buildKind) { }

		/// <summary>
		/// Initialize library build/run options
		/// </summary>
		/// <param name="options">Library build options</param>
		public LibraryBuildOptions(LibraryBuildOptions options)
			: base(options) { BuildPath = options.BuildPath; }

		/// <summary>
		/// Initialize library build/run options
		/// </summary>
		/// <param name="options">Runtime build options</param>
		public LibraryBuildOptions(BuildOptions options)
			: base(options)
		{
			// This IS created as a library
			CompileGuards.Add(DEFINE_LIBRARY);
		}

		protected override IEnumerable<CompileGuard> GetCompileGuards(BuildKind buildKind)
		{
			foreach (var guard in base.GetCompileGuards(buildKind))
				yield return guard;

			yield return DEFINE_LIBRARY;
		}
	}
}
