/*
 * Parameter value set for a context, fixed to the conversion direction given at construction.
 */
namespace Rhino.Runtime.Code.Execution
{
  public sealed class ContextParams : ParamValueSet
  {
    public ContextParams(ConvertDirection direction) : base(direction)
    {
    }
  }
}
