/*
 * Pairs a light-theme and a dark-theme image, both starting as Bitmap.Empty, and returns one of
 * them by appearance. Changes go through With, which copies the set through the virtual Clone so
 * that subclasses keep their own type, then replaces one side of the copy. The generic subclass
 * narrows Light and Dark to concrete image types by casting the base values, and reads each side
 * directly as that type. Both Read methods leave a side unchanged when its key is absent, and both
 * Write methods skip sides with no image data.
 */
using System;

using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Display
{
  /// <summary>
  /// A set of light and dark images.
  /// </summary>
  public class ImageSet : IEquatable<ImageSet>, ISerializable
  {
    /// <summary>
    /// Gets an empty resource set.
    /// </summary>
    public static ImageSet Empty { get; } = new ImageSet();

    /// <summary>
    /// Gets whether the set has images.
    /// </summary>
    public bool HasImage => Light.HasImage || Dark.HasImage;

    /// <summary>
    /// Gets the image for light theme.
    /// </summary>
    public Image Light { get; protected set; } = Bitmap.Empty;

    /// <summary>
    /// Gets the image for dark theme.
    /// </summary>
    public Image Dark { get; protected set; } = Bitmap.Empty;

    /// <summary>
    /// Required for deserializing reconstruction.
    /// </summary>
    [DataConstructor]
    protected ImageSet() {}

    /// <summary>
    /// Creates a new image set.
    /// </summary>
    public ImageSet(Image light, Image dark)
    {
      Light = light;
      Dark = dark;
    }

    /// <summary>
    /// Copy an image set
    /// </summary>
    public ImageSet(ImageSet imageset)
    {
      Light = imageset.Light;
      Dark = imageset.Dark;
    }

    /// <summary>
    /// Gets the image that corresponds with the appearance.
    /// </summary>
    public Image GetImage(Appearance appearance)
    {
      // Any appearance other than Light or Dark falls back to the light image.
      switch (appearance)
      {
        case Appearance.Light:
          return Light;

        case Appearance.Dark:
          return Dark;
      }

      return Light;
    }

    /// <summary>
    /// Sets the image for the given appearance.
    /// </summary>
    /// <param name="appearance">The appearance to set the image for.</param>
    /// <param name="image">The image</param>
    public virtual ImageSet With(Appearance appearance, Image image)
    {
      // The original set is left untouched. An appearance other than Light or Dark returns an
      // unchanged copy.
      var newSet = Clone();
      switch (appearance)
      {
        case Appearance.Light:
          newSet.Light = image;
          break;

        case Appearance.Dark:
          newSet.Dark = image;
          break;
      }

      return newSet;
    }

    /// <summary>
    /// The copy shares the same Image instances rather than duplicating them.
    /// </summary>
    public virtual ImageSet Clone() => new ImageSet(this);

    #region equatable

    public static bool operator ==(ImageSet left, ImageSet right)
    {
      if (left is null) { return right is null; }
      return left.Equals(right);
    }

    public static bool operator !=(ImageSet left, ImageSet right) => !(left == right);

    public bool Equals(ImageSet other)
    {
      if (other is null) { return false; }

      // Each image's own Equals does the work, so bitmaps compare by signature and SVGs by their
      // text. A set never equals null.
      return Light.Equals(other.Light) &&
             Dark.Equals(other.Dark);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as ImageSet);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // With light hash L and dark hash D the result is (391 + L) * 23 + D, and because of
        // unchecked it wraps on overflow instead of throwing.
        int hash = 17;
        hash = (hash * 23) + Light.GetHashCode();
        hash = (hash * 23) + Dark.GetHashCode();

        return hash;
      }
    }

    #endregion

    #region serialization

    /// <summary>
    /// Reads each side as Image, so each entry goes through the tagged Image serializer. An absent
    /// key keeps the current image, which is Bitmap.Empty on a new set.
    /// </summary>
    public virtual void Read(IReader reader)
    {
      if (reader.TryRead<Image>("light", out var light))
      {
        Light = light;
      }

      if (reader.TryRead<Image>("dark", out var dark))
      {
        Dark = dark;
      }
    }

    public virtual void Write(IWriter writer)
    {
      // Write only with contents
      if (Light.HasImage)
      {
        writer.Write("light", Light);
      }

      if (Dark.HasImage)
      {
        writer.Write("dark", Dark);
      }
    }

    #endregion
  }

  /// <summary>
  /// Typed view of an image set whose light and dark images are TLight and TDark.
  /// </summary>
  public class ImageSet<TLight, TDark> : ImageSet where TLight : Image where TDark : Image
  {
    /// <summary>
    /// Gets the image.
    /// </summary>
    public new TLight Light
    {
      // Returns the base property as TLight, or null when it holds another image type. The setter
      // stores into the base, so the base view and the typed view always hold the same object.
      get => base.Light as TLight;
      set => base.Light = value;
    }

    /// <summary>
    /// Gets the image.
    /// </summary>
    public new TDark Dark
    {
      get => base.Dark as TDark;
      set => base.Dark = value;
    }

    /// <summary>
    /// Required for deserializing reconstruction.
    /// </summary>
    [DataConstructor]
    public ImageSet() {}

    /// <summary>
    /// Creates a new image set.
    /// </summary>
    public ImageSet(TLight light, TDark dark)
      : base(light, dark) { }

    public ImageSet(ImageSet<TLight, TDark> imageSet)
      : base(imageSet) {}

    /// <summary>
    /// Clones this instance.
    /// </summary>
    public override ImageSet Clone() => new ImageSet<TLight,TDark>(this);

    #region serialization

    public override void Read(IReader reader)
    {
      // Reads each entry as the concrete type TLight or TDark rather than as Image. An absent key
      // keeps the current value.
      if (reader.TryRead("light", out TLight light))
      {
        Light = light;
      }

      if (reader.TryRead("dark", out TDark dark))
      {
        Dark = dark;
      }
    }

    public override void Write(IWriter writer)
    {
      // Write only with contents
      if (Light?.HasImage == true)
      {
        writer.Write("light", Light);
      }

      if (Dark?.HasImage == true)
      {
        writer.Write("dark", Dark);
      }
    }

    #endregion
  }
}
