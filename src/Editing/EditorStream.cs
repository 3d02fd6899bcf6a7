/*
 * Passes every byte write to the base RunContextStream, then decodes the same bytes as UTF-8 text
 * for the virtual Write(string). When platform writing is enabled, that method forwards the text
 * to Platforms.WriteError for an error stream and to Platforms.Write otherwise.
 */
using static Rhino.Runtime.Code.RhinoCode;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Editing;

/// <summary>Extends command stream with platform writes.</summary>
public class EditorStream : RunContextStream
{
  /// <summary>Determines whether written text is forwarded to the platform.</summary>
  protected bool m_platformWrite;

  /// <summary>Determines whether underlying stream is standard error.</summary>
  protected bool m_errorStream;

  private readonly System.Text.Decoder m_decoder = System.Text.Encoding.UTF8.GetDecoder();

  /// <returns>True if this is an error stream.</returns>
  public bool IsErrorStream { get { return m_errorStream; } }

  /// <summary>Initializes a new instance with platform writes.</summary>
  /// <param name="platformWrite">If true then platform writes will happen automatically.</param>
  /// <param name="errStream">If true then this stream will be registered as the standard error stream when running the code. Standard output stream otherwise.</param>
  public EditorStream(bool platformWrite, bool errStream = false)
  {
    m_platformWrite = platformWrite;
    m_errorStream = errStream;
  }

  /// <summary>
  /// The base write runs first, so the underlying stream gets the bytes even if an override of
  /// Write(string) throws or ignores the text.
  /// </summary>
  public override void Write(byte[] buffer, int offset, int count)
  {
    base.Write(buffer, offset, count);
    char[] chars = new char[m_decoder.GetCharCount(buffer, offset, count)];
    m_decoder.GetChars(buffer, offset, count, chars, 0);
    Write(new string(chars));
  }

  /// <summary>Override this method to capture the text being written.</summary>
  /// <param name="text">Text to process.</param>
  protected virtual void Write(string text)
  {
    // Both flags are fixed at construction. An override that skips this base method stops all
    // forwarding to the platform.
    if (m_platformWrite)
      if (m_errorStream)
        Platforms.WriteError(text);
      else
        Platforms.Write(text);
  }
}
