/*
 * An image set typed to vector images on both sides; its Clone returns another SvgSet, so With
 * keeps the type.
 */
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Display
{
  /// <summary>
  /// A set of light and dark vector images.
  /// </summary>
  public class SvgSet : ImageSet<Svg, Svg>
  {
    /// <summary>
    /// Required for deserializing reconstruction.
    /// </summary>
    [DataConstructor]
    public SvgSet() { }

    /// <summary>
    /// Creates a new image set.
    /// </summary>
    public SvgSet(Svg light, Svg dark) : base(light, dark) { }

    /// <summary>
    /// The copy refers to the same Svg objects as the source.
    /// </summary>
    public SvgSet(SvgSet svgSet) : base(svgSet) {}

    /// <summary>
    /// Clones this instance.
    /// </summary>
    public override ImageSet Clone() => new SvgSet(this);
  }
}
