using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Microsoft.CodeAnalysis;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Execution
{
	///<summary>
	///Class to store a reference to
	///specific place in code.
	///</summary>
	public class CodeReference : IEquatable<CodeReference>, ISerializable
	{
		public static CodeReference Empty { get; } = new CodeReference(RhinoCode.Base, 0, 0);

		private const char SEPARATOR = ':';


		/// <summary>
		/// Creates a CodeReference for Diagnostics reported by the 
		/// Roslyn C# compiler.
		/// </summary>
		/// <param name="diagnostic">
		/// Diagnostic instance reported by the Roslyn compiler.
		/// </param>
		public CodeReference(Diagnostic diagnostic)
		{
			if (diagnostic == null)
				throw new ArgumentNullException("diagnostic");

			FileLinePositionSpan fileLinePositionSpan = diagnostic.Location.GetLineSpan();
				
			Uri = fileLinePositionSpan.Path.ToUri()
				  ?? new Uri(Uri.UriSchemeFile+ ":///" + fileLinePositionSpan.Path);


			Position = new TextPosition(fileLinePositionSpan);
		}

		/// <summary>
		/// Uri of Code entry.
		/// </summary>
		public Uri Uri { get; private set; }

		/// <summary>
		/// Position of Code entry.
		/// </summary>
		public TextPosition Position { get; private set; } = TextPosition.Start;

		[DataConstructor]
		protected CodeReference()
		{ }

		private CodeReference(Uri uri)
		{
			if (uri == null)
				throw new ArgumentNullException(nameof(uri));

			Uri = uri;
		}

		///<summary>
		///Creates CodeLocation from uri path and line number.
		///</summary>
		///<param name="uri">Uri reference to code file.</param>
		///<param name="lineNo">Line number in code file.</param>
		public CodeReference(Uri uri, int lineNo)
			: this(uri)
		{
			Position = new TextPosition(lineNo);
		}

		///<summary>
		///Creates CodeLocation from path and line number.
		///</summary>
		///<param name="uri">Uri reference to code file.</param>
		///<param name="lineNo">Line number in code file.</param>
		///<param name="columnNo">Column number in code file.</param>
		public CodeReference(Uri uri, int lineNo, int columnNo)
			: this(uri)
		{
			Position = new TextPosition(lineNo, columnNo);
		}

		///<summary>
		///Creates CodeLocation from path and line number.
		///</summary>
		///<param name="uri">Uri reference to code file.</param>
		///<param name="position">TextPosition object reference to code file.</param>
		public CodeReference(Uri uri, TextPosition position)
			: this(uri)
		{
			Position = position ?? throw new ArgumentNullException(nameof(position));
		}

		/// <summary>
		/// Creates CodeLocation from string representation.
		/// </summary>
		/// <remarks>
		/// String must be on the form file/path:line, e.g. Uri:8.
		/// File path must be a valid Uri path.
		/// </remarks>
		/// <param name="repr">string representation of line position.</param>
		public CodeReference(string repr)
		{
			if (string.IsNullOrWhiteSpace(repr))
				throw new ArgumentNullException(nameof(repr));

			int index = repr.LastIndexOf(SEPARATOR);
			var split = index > 0 && TextPosition.TryParse(repr.Substring(index + 1), out _)
				? new[] { repr.Substring(0, index), repr.Substring(index + 1) }
				: new[] { repr };

			if (split.Length == 1 || split.Length == 2)
			{
				var uri = split[0].ToUri();
				if (uri != null)
				{
					Uri = uri;
					if (split.Length == 2)
					{
						if (TextPosition.TryParse(split[1], out var position))
							Position = position;
					}
				}
			}
		}

		public Code CreateCode()
		{
			return RhinoCode.CreateCode(RhinoCode.StorageSites.CreateStorage(Uri));
		}

		public bool TryCreateCode(out Code code)
		{
			code = null;
			if (RhinoCode.StorageSites.TryCreateStorage(Uri, out var storage))
			{
				if (RhinoCode.TryCreateCode(storage, out code))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Checks if CodeLocation refers to a file.
		/// </summary>
		/// <param name="uri">Uri to test against.</param>
		/// <returns>True if file path is referenced by this instance.</returns>
		public bool References(Uri uri)
		{
			if (uri == null || Uri == null)
				return false;

			return Uri.Equals(uri);
		}

		/// <summary>
		/// Checks if CodeLocation refers to a line.
		/// </summary>
		/// <param name="position">Position to test against.</param>
		/// <returns>True if the line of the position is referenced by this instance.</returns>
		public bool References(TextPosition position)
		{
			if (position == null)
				return false;

			return Position.LineNumber == position.LineNumber;
		}

		public static bool operator !=(CodeReference left, CodeReference right)
		{
			return !(left == right);
		}

		public static bool operator ==(CodeReference left, CodeReference right)
		{
			if (left is null)
				return right is null;

			return left.Equals(right);
		}

		public bool Equals(CodeReference other)
		{
			if (other is null)
				return false;

			if (Uri == null)
			{
				if (other.Uri == null && Position.Equals(other.Position))
					return true;
				return false;
			}

			return (Uri == other.Uri) && Position.Equals(other.Position);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CodeReference);
		}

		public override int GetHashCode()
		{
			int hash = 17;
			hash = hash * 23 + (Uri != null ? Uri.GetHashCode() : 0);
			hash = hash * 23 + (Position != null ? Position.GetHashCode() : 0);

			return hash;
		}

		public override string ToString()
		{
			return string.Format("{0}{1}{2}",
				Uri, SEPARATOR,
				Position);
		}

		public virtual void Read(IReader reader)
		{
			if (reader.TryReadUri("uri", out Uri uri))
				Uri = uri;

			if (reader.TryRead("position", out TextPosition position))
				Position = position;
		}

		public virtual void Write(IWriter writer)
		{
			if (Uri != null)
				writer.WriteUri("uri", Uri);

			if (Position != TextPosition.Start)
				writer.Write("position", Position);
		}
	}
}
