/*
 * Pairs a value of type T with the success flag, message and exception kept by the base Result.
 * The Succeed and Fail factories build results directly, while the Return helpers hand the result
 * out through an out parameter and return the success flag, so a Try-style method can pass both on
 * in one statement.
 */
using System;

namespace Rhino.Runtime.Code
{
  public class Result<T> : Result
  {
    public T Value { get; private set; }
    protected Result(T value, bool success, string message, Exception exception = null) : base(success, message, exception)
    {
      Value = value;
    }

    /// <summary>
    /// Copying from a non-generic Result keeps its status but sets Value to default(T), for example
    /// 0 for int or null for a reference type.
    /// </summary>
    protected Result(Result result) : base(result)
    {
      Value = default;
    }

    protected Result(Result<T> result) : base(result)
    {
      Value = result.Value;
    }

    public static Result<T> Succeed(T value, string message) =>
      new Result<T>(value, true, message);

    /// <summary>
    /// Throws rather than turning a failure into a success, then copies the value and status
    /// unchanged.
    /// </summary>
    public static Result<T> SucceedWith(Result<T> result)
    {
      if (result.Failure) { throw new Exception("Can not succeed with a failed result"); }
      return new Result<T>(result);
    }

    public static Result<T> Fail(T value, string message, Exception exception = null) =>
      new Result<T>(value, false, message, exception);

    public static Result<T> FailWith(Result<T> result)
    {
      if (result.Success) { throw new Exception("Can not fail with a successful result"); }
      return new Result<T>(result);
    }

    /// <summary>
    /// Hands out this same instance and returns Success, so the caller can pass both on at once.
    /// </summary>
    public bool Return(out Result<T> res)
    {
      res = this;
      return Success;
    }

    public static bool ReturnOk(T value, out Result<T> res)
    {
      res = new Result<T>(value, true, string.Empty);
      return true;
    }

    public static bool ReturnFail(T value, string message, out Result<T> res, Exception exception = null)
    {
      res = new Result<T>(value, false, message, exception);
      return false;
    }

    /// <summary>
    /// On success the message and exception are dropped and the message becomes empty.
    /// </summary>
    public static bool Return(T value, bool result, string message, out Result<T> res, Exception exception = null)
    {
      if (result) { return ReturnOk(value, out res); }
      else { return ReturnFail(value, message, out res, exception); }
    }
  }
}
