/*
 * Keeps SourceCode entries under a base Uri with a language spec and read-only flag. Any ICode
 * added is first copied into a new SourceCode, and enumeration yields the codes held by the base
 * library.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Execution
{
	public class SourceLibrary : Library<SourceCode>, IEnumerable<SourceCode>, IEnumerable
	{
		/// <summary>
		/// Shows the base library's language spec again as a public property with both get and set.
		/// </summary>
		public new LanguageSpec LanguageSpec
		{
			get => base.LanguageSpec;
			set => base.LanguageSpec = value;
		}

		[DataConstructor]
		protected SourceLibrary()
		{ }

		public SourceLibrary(Uri baseUri, bool isReadOnly = false)
			: this(baseUri, LanguageSpec.Any, isReadOnly)
		{ }

		public SourceLibrary(Uri baseUri, LanguageSpec languageSpec, bool isReadOnly = false)
			: base(baseUri, languageSpec)
		{
			IsReadOnly = isReadOnly;
		}

		public virtual void Add(ICode code)
		{
			// Copies the given code into a new SourceCode before storing it, so what is kept is
			// not the instance passed in.
			Add(new SourceCode(code));
		}

		public virtual void Add(SourceCode source)
		{
			LockAndAdd(source);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public new IEnumerator<SourceCode> GetEnumerator()
		{
			return GetCodes().GetEnumerator();
		}
	}
}
