using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Library content build context
	/// </summary>
	public class LibraryBuildContext : LibraryBuildOptions
	{
		/// <summary>
		/// Library progress reporter
		/// </summary>
		public ContextProgressReporter ProgressReporter
		{
			get;
			set;
		}

		/// <summary>
		/// Initialize library build/run context
		/// </summary>
		public LibraryBuildContext()
			: base(BuildKind.Run) { }

		/// <summary>
		/// Initialize library build/run context
		/// </summary>
		/// <param name="buildKind">Context build kind (defaults to run)</param>
		public LibraryBuildContext(BuildKind buildKind = BuildKind.Run)
			: base(buildKind) { }

		/// <summary>
		/// Initialize library build/run context
		/// </summary>
		/// <param name="options">Library build options</param>
		public LibraryBuildContext(LibraryBuildOptions options)
			: base(options) { }

		/// <summary>
		/// Initialize library build/run context
		/// </summary>
		/// <param name="context">Build context</param>
		public LibraryBuildContext(BuildContext context)
			: base((BuildOptions)context) { ProgressReporter = context.ProgressReporter; }
	}
}
