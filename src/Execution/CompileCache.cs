/*
 * Adds validity checks to BuildCache for compiled code, comparing a stored object against a Code
 * and, optionally, the cache policy and build kind of a BuildContext.
 */
using System;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Execution
{
	public abstract class CompileCache<TCodeObj> : BuildCache<TCodeObj>
	{
		protected CompileCache()
			: base()
		{ }

		public CompileCache(Code code, TCodeObj codeObj, BuildContext context)
			: base(code.Signature, codeObj, context)
		{ }

		public virtual bool IsValid(Code code)
		{
			if (code == null)
				throw new ArgumentNullException(nameof(code));
			return MatchesSignature(code.Signature);
		}

		public virtual bool IsValid(Code code, BuildContext context)
		{
			if (code == null)
				throw new ArgumentNullException(nameof(code));
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			// Under CacheUniqueBuild only the build kind has to match and the signature is
			// ignored. Any other policy except NeverCache, such as the default CacheUnique, needs
			// both kind and signature to match.
			if (context.CachePolicy == CachePolicy.NeverCache)
				return false;
			else if (CachePolicy.CacheUniqueBuild == context.CachePolicy)
				return MatchesKind(context);
			else
			{
				if (MatchesKind(context))
				{
					string signature;
					// When the context carries saved storage state, the signature is taken from
					// the code read back from that state rather than from the code as it stands.
					if (context.StorageState is StorageState storageState)
						signature = code.Serializer.Read(storageState, code).Signature;
					else
						signature = code.Signature;

					return MatchesSignature(signature);
				}

				return false;
			}
		}
	}
}
