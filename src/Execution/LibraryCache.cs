using System;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Library cache
	/// </summary>
	public class LibraryCache<TLibraryObject> : BuildCache<TLibraryObject>
	{
		/// <summary>
		/// Initialize a default empty instance of a library cache
		/// </summary>
		private LibraryCache()
			: base(String.Empty, default(TLibraryObject), new BuildOptions()) { }

		/// <summary>
		/// Initialize library cache
		/// </summary>
		/// <param name="library">Library to cache</param>
		/// <param name="libObject">Library object to cache</param>
		/// <param name="options">Build options to cache</param>
		public LibraryCache(ILanguageLibrary library, TLibraryObject libObject, BuildOptions options)
			: base(library.Signature, libObject, options) { }

		public static LibraryCache<TLibraryObject> Empty { get; } = new LibraryCache<TLibraryObject>();

		/// <summary>
		/// Test if the cache is valid with the given library and options
		/// </summary>
		/// <param name="library">Library to compare against</param>
		/// <param name="options">Build options to compare against</param>
		/// <returns>True if the library and options are the same</returns>
		public virtual bool IsValid(ILanguageLibrary library, BuildOptions options)
		{
			if (library == null)
				throw new ArgumentNullException("library");
			if (options == null)
				throw new ArgumentNullException("options");

			return MatchesKind(options) && MatchesSignature(library.Signature);
		}
	}
}
