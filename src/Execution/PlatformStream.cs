using System;
using System.IO;
using System.Text;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Stream that redirects to the devices standard output or standard error streams.
	/// 
	/// Meaning, if the application is a console app, written output goes to the console
	/// and if it is a UI application, written output goes to the output window.
	/// </summary>
	/// <remarks>
	/// If you need to grab a TextWriter for stdout or stderr you can do the following
	///  <code>
	/// TextWriter writer = new StreamWriter(PlatformStream.CreateOutput());
	/// <br/>
	/// writer.Write("test");
	/// </code>
	/// </remarks>
	public class PlatformStream : Stream
	{
		#region ..Construction..

		private readonly Action<string> _writer = RhinoCode.Platforms.Write;

		/// <summary>
		/// Creates a stream instance that handles writing to standard output
		/// representing a console stdout which is sometimes mapped to a UI
		/// output window.
		/// </summary>
		public static PlatformStream CreateOutput()
		{
			return new PlatformStream();
		}

		/// <summary>
		/// Creates a stream instance that handles writing to standard error
		/// representing a console stderr which is sometimes mapped to a UI
		/// output window.
		/// </summary>
		public static PlatformStream CreateError()
		{
			return new PlatformStream(true);
		}

		public bool IsErrorStream { get; }

		#endregion

		public Encoding TextEncoding { get; set; } = Encoding.UTF8;

		private Decoder _decoder;

		/// <summary>
		/// Private to ensure People don't use this directly
		/// to prevent cross platform issues.
		/// </summary>
		private PlatformStream(bool errorStream = false)
		{
			IsErrorStream = errorStream;
			if (IsErrorStream)
				_writer = RhinoCode.Platforms.WriteError;
		}

		#region ..Stream Overrides..

		public override bool CanWrite
		{
			get { return true; }
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			_decoder ??= TextEncoding.GetDecoder();
			char[] chars = new char[_decoder.GetCharCount(buffer, offset, count)];
			_decoder.GetChars(buffer, offset, count, chars, 0);
			_writer(new string(chars));
		}

		public override void Flush()
		{
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override long Length
		{
			get { throw new NotImplementedException(); }
		}

		public override long Position
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotImplementedException();
		}

		public override void SetLength(long value)
		{
			throw new NotImplementedException();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
