/*
 * Abstract base for raster and vector images, with a nested serializer that tags each value by its
 * concrete type. On write, a "type" string of "bitmap" or "svg" is placed before the "data" entry.
 * On read, that tag picks which concrete type to rebuild.
 */
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Display
{
  /// <summary>
  /// A base representation of an image.
  /// </summary>
  [DataSerializer(typeof(ImageSerializer))]
  public abstract class Image : ISerializable
  {
    /// <summary>
    /// Gets whether the image is empty and contains no data.
    /// </summary>
    public abstract bool HasImage { get; }
    
    /// <inheritdoc/>
    public abstract void Read(IReader reader);

    /// <inheritdoc/>
    public abstract void Write(IWriter writer);

    /// <summary>
    /// Required for deserializing reconstruction.
    /// </summary>
    protected Image() {}

    /// <summary>
    /// Serializer
    /// </summary>
    private sealed class ImageSerializer : DataSerializer<Image>
    {
      public override bool TryWrite(IWriter writer, Image data)
      {
        // Subclasses are matched by pattern, so a subclass of Bitmap also gets the "bitmap" tag.
        switch (data)
        {
          case Bitmap bitmap:
            writer.WriteString("type", "bitmap");
            writer.Write("data", bitmap);
            break;

          case Svg svg:
            writer.WriteString("type", "svg");
            writer.Write("data", svg);
            break;
        }

        return true;
      }

      public override bool TryRead(IReader reader, out Image data)
      {
        // A missing tag, or any value other than the two known ones, yields null data and false.
        if (reader.TryReadString("type", out var type))
        {
          switch (type)
          {
            case "bitmap":
              data = reader.Read<Bitmap>("data");
              return true;

            case "svg":
              data = reader.Read<Svg>("data");
              return true;
          }
        }

        data = null;
        return false;
      }
    }
  }
}
