/*
 * Typed base for executors: the untyped IExecutor.Execute forwards to the typed Execute when the
 * code is a TCode and throws WrongCodeTypeException otherwise.
 */
namespace Rhino.Runtime.Code.Execution
{
  public abstract class Executor<TCode> : IExecutor<TCode>, IExecutor
  where TCode : Code
  {
    public abstract TraceFunctionDelegate TraceFunction { get; set; }

    public abstract bool Execute(ExecConfigs configs, TCode code);

    bool IExecutor.Execute(ExecConfigs configs, Code code)
    {
      if (code is TCode tcode)
        return Execute(configs, tcode);
      throw new Code.WrongCodeTypeException();
    }

    /// <summary>
    /// By default, restarting does nothing and reports success.
    /// </summary>
    public virtual bool Restart()
    {
      return true;
    }
  }
}
