/*
 * Abstract base whose typed Default also serves the untyped IEnvirons.Default through an explicit
 * implementation.
 */
namespace Rhino.Runtime.Code.Environments
{
  public abstract class Environs<TEnviron> : IEnvirons<TEnviron>, IEnvirons
  where TEnviron : IEnviron
  {
    public abstract TEnviron Default { get; }

    IEnviron IEnvirons.Default => Default;
  }
}
