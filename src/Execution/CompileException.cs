/*
 * Exception carrying one or more compile diagnostics, wrapped in a Diagnosis, always with the
 * fixed message "Compile Error". Its text form puts the message first, then each diagnostic, then
 * any inner exception, each on its own line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Rhino.Runtime.Code.Diagnostics;

namespace Rhino.Runtime.Code.Execution
{
  public class CompileException : CodeException
  {
    private const string ERROR_MESSAGE = "Compile Error";

    public Diagnosis Diagnosis { get; }

    public CompileException(Diagnostic diagnostic) : base(ERROR_MESSAGE)
    {
      Diagnosis = new Diagnosis(diagnostic);
    }

    public CompileException(Diagnostic diagnostic, Exception? innerException) :
      base(ERROR_MESSAGE, innerException)
    {
      Diagnosis = new Diagnosis(diagnostic);
    }

    public CompileException(IEnumerable<Diagnostic> diagnostics) :
      base(ERROR_MESSAGE)
    {
      Diagnosis = new Diagnosis(diagnostics);
    }

    public CompileException(
      IEnumerable<Diagnostic> diagnostics,
      Exception? innerException) :
      base(ERROR_MESSAGE, innerException)
    {
      Diagnosis = new Diagnosis(diagnostics);
    }

    public override string ToString()
    {
      var builder = new StringBuilder();
      builder.AppendLine(Message);
      
      // Each diagnostic gets its own line after the message, so an empty diagnostic set yields
      // only the message line.
      foreach (var diagnostic in Diagnosis)
        builder.AppendLine(diagnostic.ToString());
      
      // The inner exception's text comes last, after all diagnostics.
      if (InnerException is not null)
        builder.AppendLine(InnerException.ToString());
      return builder.ToString();
    }
  }
}
