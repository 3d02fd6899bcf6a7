/*
 * An image set typed to raster images on both sides; its Clone returns a BitmapSet, so With on one
 * yields another BitmapSet.
 */
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Display
{
  /// <summary>
  /// A set of light and dark bitmap images.
  /// </summary>
  public class BitmapSet : ImageSet<Bitmap, Bitmap>
  {
    /// <summary>
    /// Required for deserializing reconstruction.
    /// </summary>
    [DataConstructor]
    public BitmapSet() { }

    /// <summary>
    /// Creates a new image set.
    /// </summary>
    public BitmapSet(Bitmap light, Bitmap dark)
      : base(light, dark) { }

    /// <summary>
    /// The copy refers to the same Bitmap objects as the source.
    /// </summary>
    public BitmapSet(BitmapSet bitmapSet)
      : base(bitmapSet) {}

    /// <summary>
    /// Clones this instance.
    /// </summary>
    public override ImageSet Clone() => new BitmapSet(this);
  }
}
