/*
 * Caches one built object together with the code signature and build kind it was made from, so
 * that derived caches can tell whether a later build may reuse it.
 */
using System;

namespace Rhino.Runtime.Code.Execution
{
	public abstract class BuildCache<TCacheObject> : IDisposable
	{
		public TCacheObject CachedObject { get; }

		public BuildKind BuildKind { get; }

		/// <summary>
		/// Starts as empty so that the parameterless constructor still gives a cache whose
		/// signature compares safely.
		/// </summary>
		public string Signature { get; } = string.Empty;

		protected BuildCache()
		{ }

		protected BuildCache(string signature, TCacheObject cachedObject, BuildOptions options)
		{
			Signature = signature;
			CachedObject = cachedObject;
			BuildKind = options.BuildKind;
		}

		protected bool MatchesKind(BuildOptions options)
		{
			return options.BuildKind == BuildKind;
		}

		protected bool MatchesSignature(string signature)
		{
			// A null signature is treated as empty, so a null compares equal to a cache made by
			// the parameterless constructor.
			return Signature.Equals(signature ?? string.Empty);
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
