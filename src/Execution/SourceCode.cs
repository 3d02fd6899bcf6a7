using System;

using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Execution
{
	public class SourceCode : Template
	{
		/// <summary>
		/// Creates a new SourceCode object from Uri if Uri points to an existing object.
		/// </summary>
		public static bool TryCreate(Uri uri, out SourceCode sourceCode)
		{
			sourceCode = null;
			try
			{
				sourceCode = new SourceCode(uri);
				return true;
			}
			catch
			{ }

			return false;
		}

		/// <summary>
		/// Creates a new SourceCode object from Uri if Uri points to an existing object.
		/// </summary>
		/// <param name="langSpec">Lanuage Specification for new SourceCode object.</param>
		public static bool TryCreate(LanguageSpec langSpec, Uri uri, out SourceCode sourceCode)
		{
			sourceCode = null;
			try
			{
				sourceCode = new SourceCode(langSpec, uri);
				return true;
			}
			catch
			{ }

			return false;
		}

		/// <summary>
		/// Creates a new SourceCode object from Uri if Uri points to an existing object.
		/// </summary>
		public static bool TryCreate(Uri uri, string title, out SourceCode sourceCode)
		{
			sourceCode = null;
			try
			{
				sourceCode = new SourceCode(uri, title);
				return true;
			}
			catch
			{ }

			return false;
		}

		/// <summary>
		/// Creates a new SourceCode object from Uri if Uri points to an existing object.
		/// </summary>
		/// <param name="langSpec">Specifies the language for the new source code.</param>
		public static bool TryCreate(LanguageSpec langSpec, Uri uri, string title, out SourceCode sourceCode)
		{
			sourceCode = null;
			try
			{
				sourceCode = new SourceCode(langSpec, uri, title);
				return true;
			}
			catch
			{ }

			return false;
		}
		/// <summary>
		/// Creates a new SourceCode object from Code if possible.
		/// </summary>
		public static bool TryCreate(ICode code, out SourceCode sourceCode)
		{
			sourceCode = null;
			try
			{
				sourceCode = new SourceCode(code);
				return true;
			}
			catch
			{ }

			return false;
		}

		/// <summary>
		/// Create a Code instance out of this SourceCode instance
		/// using its language.
		/// </summary>
		public override Code CreateCode()
		{
			var code = GetLanguage().CreateCode(this);

			if (this.HasTitle())
				code.Title = Title;

			return code;
		}


		#region ..Constructor, Factory and Initialization..

		[DataConstructor]
		protected SourceCode() : base()
		{ }

		///<inheritdoc/>
		public SourceCode(string text)
			: base()
		{
			InitText(text);
			SetLanguageSpec();
		}


		///<inheritdoc/>
		public SourceCode(string text, Uri uri)
			: base()
		{
			InitText(text);
			Uri = uri;
			SetTitle(uri);
			SetLanguageSpec();
		}

		/// <inheritdoc/>
		public SourceCode(LanguageSpec langSpec, string text)
			: base()
		{
			InitText(text);
			InitLanguageSpec(langSpec);
		}

		/// <inheritdoc/>
		public SourceCode(LanguageSpec langSpec, string text, Uri uri)
			: base()
		{
			InitText(text);
			InitLanguageSpec(langSpec);

			Uri = uri;
			SetTitle(uri);
		}

		/// <inheritdoc/>
		public SourceCode(string title, string text)
			: base()
		{
			InitText(text);
			InitTitle(title);
			SetLanguageSpec();
		}

		/// <inheritdoc/>
		public SourceCode(string title, string text, Uri uri)
			: base()
		{
			InitText(text);
			InitTitle(title);

			Uri = uri;
			SetLanguageSpec();
		}

		/// <inheritdoc/>
		public SourceCode(LanguageSpec langSpec, string title, string text)
			: base()
		{
			InitText(text);
			InitTitle(title);
			InitLanguageSpec(langSpec);
		}

		/// <inheritdoc/>
		public SourceCode(LanguageSpec langSpec, string title, string text, Uri uri)
			: base()
		{
			InitText(text);
			InitTitle(title);

			InitLanguageSpec(langSpec);
			Uri = uri;
		}

		/// <inheritdoc/>
		public SourceCode(Uri uri)
			: base()
		{
			InitTextTitle(uri);

			Uri = uri;
			SetLanguageSpec();
		}

		/// <summary>
		/// Creates SourceCode with Language specification.
		/// </summary>
		/// <remarks>
		/// Text of SourceCode is extracted from Uri.
		/// </remarks>
		public SourceCode(LanguageSpec langSpec, Uri uri)
			: base()
		{
			InitTextTitle(uri);

			Uri = uri;
			InitLanguageSpec(langSpec);
		}

		/// <summary>
		/// Creates SourceCode instance from Uri and Title.
		/// </summary>
		/// <remarks>
		/// Text is extracted from Uri.
		/// LanguageSpecification is determined from extension of Uri.
		/// </remarks>
		/// <param name="uri">Uri for SourceCode.</param>
		/// <param name="title">Title of SourceCode.</param>
		public SourceCode(Uri uri, string title)
			: base()
		{
			InitTextTitle(uri);
			InitTitle(title);
			Uri = uri;

			SetLanguageSpec();
		}

		/// <summary>
		/// Creates SourceCode instance from Uri and Title.
		/// </summary>
		/// <remarks>
		/// Text is extracted from Uri.
		/// LanguageSpecification must be specifed.
		/// </remarks>
		/// <param name="langSpec">Language specification for SourceCode.</param>
		/// <param name="uri">Uri for SourceCode.</param>
		/// <param name="title">Title of SourceCode.</param>
		public SourceCode(LanguageSpec langSpec, Uri uri, string title)
			: base()
		{
			InitTextTitle(uri);
			InitTitle(title);
			Uri = uri;

			InitLanguageSpec(langSpec);
		}



		/// <inheritdoc/>
		public SourceCode(IStorage storage)
			: base()
		{
			InitText(storage);
			InitTitle(storage.Title);
			Uri = storage.Uri;
			SetLanguageSpec();
		}

		/// <inheritdoc/>
		public SourceCode(LanguageSpec langSpec, IStorage storage)
			: base()
		{
			InitText(storage);
			InitTitle(storage.Title);
			Uri = storage.Uri;
			InitLanguageSpec(langSpec);
		}

		/// <inheritdoc/>
		public SourceCode(IStorage storage, string title)
			: base()
		{
			InitText(storage);
			InitTitle(title);
			Uri = storage.Uri;
			SetLanguageSpec();
		}

		/// <inheritdoc/>
		public SourceCode(LanguageSpec langSpec, IStorage storage, string title)
			: base()
		{
			InitText(storage);
			InitTitle(title);
			Uri = storage.Uri;
			InitLanguageSpec(langSpec);
		}



		/// <inheritdoc/>
		public SourceCode(ICode code)
			: base()
		{
			InitText(code);
			InitTitle(code.Title);
			Id = code.Id;
			Uri = code.Uri;

			if (code.LanguageSpec == LanguageSpec.Any)
				SetLanguageSpec();
			else
				LanguageSpec = code.LanguageSpec;
		}

		/// <inheritdoc/>
		public SourceCode(LanguageSpec langSpec, ICode code)
			: base()
		{
			InitText(code);
			InitTitle(code.Title);
			Id = code.Id;
			Uri = code.Uri;
			LanguageSpec = langSpec;
		}

		/// <inheritdoc/>
		public SourceCode(ICode code, string title)
			: base()
		{
			InitText(code);
			InitTitle(title);
			Id = code.Id;
			Uri = code.Uri;

			if (code.LanguageSpec == LanguageSpec.Any)
				SetLanguageSpec();
			else
				LanguageSpec = code.LanguageSpec;
		}

		/// <inheritdoc/>
		public SourceCode(LanguageSpec langSpec, ICode code, string title)
			: base()
		{
			InitText(code);
			InitTitle(title);
			Id = code.Id;
			Uri = code.Uri;
			LanguageSpec = langSpec;
		}

		private void InitText(string text)
		{
			if (text == null)
				throw new ArgumentNullException(nameof(text));
			Text = text;
		}

		private void InitText(ICode code)
		{
			if (code == null)
				throw new ArgumentNullException(nameof(code));

			if (code.HasText())
			{
				Text = code.Text;
				return;
			}

			if (code.HasUri())
				SetText(code.Uri.GetStorage());
		}

		private void InitText(IStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException(nameof(storage));
			SetText(storage);
		}

		private void InitTitle(string title)
		{
			if (title == null)
				throw new ArgumentNullException(nameof(title));
			Title = title;
		}

		private void InitTextTitle(Uri uri)
		{
			if (uri == null)
				throw new ArgumentNullException(nameof(uri));
			var storage = uri.GetStorage();

			SetText(storage);
			Title = storage.Title;
		}

		private void InitLanguageSpec(LanguageSpec langSpec)
		{
			if (langSpec == null)
				throw new ArgumentNullException(nameof(langSpec));
			LanguageSpec = langSpec;
		}

		#endregion ..Constructor, Factory and Initialization..

		public override bool Equals(ICode other)
		{
			if (other == null)
				return false;

			return this.EqualsTitle(other)
				&& this.EqualsText(other)
				&& this.EqualsUri(other)
				&& this.EqualsLanguage(other);
		}

		public override void Read(IReader reader)
		{
			this.ReadLanguageSpec(reader, "language");
			this.ReadTitle(reader, "title");
			this.ReadText(reader, "text");
			this.ReadUri(reader, "uri");
		}

		public override void Write(IWriter writer)
		{
			this.WriteLanguageSpec(writer, "language");
			this.WriteTitle(writer, "title");
			this.WriteText(writer, "text");
			this.WriteUri(writer, "uri");
		}
	}
}
