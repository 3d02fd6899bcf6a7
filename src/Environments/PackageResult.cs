/*
 * Package operation outcome built only through static factories. Two of them copy an existing
 * result and throw if its success state disagrees with the factory's name, and Skip yields a
 * success flagged as skipped.
 */
namespace Rhino.Runtime.Code.Environments;

using System;

/// <summary>
/// Package operation result class
/// </summary>
public class PackageResult : Result
{
  /// <summary>
  /// Only Skip sets this; every other factory leaves it false.
  /// </summary>
  public bool Skipped { get; private set; }

  private PackageResult(string message) : base(true, message, null) { }

  private PackageResult(string message, Exception exception) : base(message, exception) { }

  private PackageResult(Result result) : base(result) { }

  public static PackageResult Succeed(string message) => new PackageResult(message);

  public static PackageResult SucceedWith(Result result)
  {
    // Guards the name's promise, so a result from SucceedWith always reports success.
    if (result.Failure)
      throw new Exception("Can not succeed with a failed result");

    return new PackageResult(result);
  }

  public static PackageResult Fail(string message, Exception exception = null) => new PackageResult(message, exception);

  public static PackageResult FailWith(Result result)
  {
    // Mirror of the SucceedWith guard, so a result from FailWith always reports failure.
    if (result.Success)
      throw new Exception("Can not fail with a successful result");

    return new PackageResult(result);
  }

  public static PackageResult Skip(string message) => new PackageResult(message) { Skipped = true };
}
