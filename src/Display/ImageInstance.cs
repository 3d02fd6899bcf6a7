/*
 * Wraps any reference-type object as an Image so it can sit wherever an Image is expected;
 * HasImage is true whenever the wrapped object is non-null.
 */
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Display
{
  /// <summary>
  /// Holds an Image object.
  /// </summary>

  public class ImageInstance<TImage> : Image where TImage : class
  {
    /// <summary>
    /// Gets the instance of the image.
    /// </summary>
    public TImage Instance { get; }

    public override bool HasImage => Instance != null;

    public ImageInstance(TImage image)
    {
      Instance = image;
    }

    /// <summary>
    /// Read and Write both throw NotSupportedException, so an instance cannot be serialized through
    /// them.
    /// </summary>
    public override void Read(IReader reader) => throw new System.NotSupportedException();

    public override void Write(IWriter writer) => throw new System.NotSupportedException();
  }
}
