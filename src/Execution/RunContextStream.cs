/*
 * In-memory, write-only capture stream whose collected bytes can be read back as text through
 * GetContents.
 */
using System.IO;
using System.Text;

namespace Rhino.Runtime.Code.Execution
{
  public class RunContextStream : MemoryStream
  {
    public Encoding TextEncoding { get; set; } = Encoding.UTF8;

    public string GetContents()
    {
      return TextEncoding.GetString(ToArray());
    }

    /// <summary>
    /// Reads through the Stream API always return zero bytes; captured content is available only
    /// through GetContents or ToArray.
    /// </summary>
    public override bool CanRead => false;

    public override int Read(byte[] buffer, int offset, int count)
    {
      return 0;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      if (CanWrite)
        base.Write(buffer, offset, count);
    }

    public virtual void Reset()
    {
      // Clears the captured bytes; TextEncoding is kept.
      SetLength(0L);
    }
  }
}
