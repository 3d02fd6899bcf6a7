/*
 * Caches the last parse result for a code item: Specify compares the cached result with the code
 * by signature and calls Parse only on a mismatch, replacing the cache with the new result.
 */
using System;

namespace Rhino.Runtime.Code.Text
{
  public interface ICodeSpecifier
  {
    bool Specifies<T>();
    object Specify(ICode code);
  }

  public interface ICodeSpecifier<TResult> : ICodeSpecifier
  {
    new TResult Specify(ICode code);
  }

#pragma warning disable CA1036 // Override methods on comparable types (check done manually)
  public abstract class CodeSpecifierResult : IEquatable<ICode>
  {
    protected bool m_specified;
    private readonly string _signature = string.Empty;
    public CodeSpecifierResult() { }
    public CodeSpecifierResult(bool specified) =>
        m_specified = specified;
    public CodeSpecifierResult(bool specified, ICode code)
        : this(specified) =>
            _signature = code.Signature ?? string.Empty;
    /// <summary>
    /// Equality rests only on the signature captured at construction; the specified flag is not
    /// compared.
    /// </summary>
    public bool Equals(ICode other) =>
        _signature == other.Signature;
  }
#pragma warning restore CA1036

  public abstract class CodeSpecifier<TResult> : ICodeSpecifier<TResult> where TResult : CodeSpecifierResult
  {
    protected TResult m_cached;
    protected abstract TResult Parse(ICode code);

    protected CodeSpecifier(TResult defaultResult) =>
        m_cached = defaultResult;

    /// <summary>
    /// True when TResult can be assigned to T, for example T as CodeSpecifierResult or any other
    /// base of TResult.
    /// </summary>
    bool ICodeSpecifier.Specifies<T>() =>
        typeof(T).IsAssignableFrom(typeof(TResult));

    object ICodeSpecifier.Specify(ICode code) =>
        Specify(code);

    public TResult Specify(ICode code)
    {
      if (!IsCached(code))
        m_cached = Parse(code);
      return m_cached;
    }

    protected bool IsCached(ICode code) =>
        ((CodeSpecifierResult)m_cached).Equals(code);
  }
}
