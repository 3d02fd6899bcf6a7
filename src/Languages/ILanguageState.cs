/*
 * Reports a language's progress, a status message and any diagnostics gathered.
 */
using Rhino.Runtime.Code.Diagnostics;
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Languages
{
    public interface ILanguageState
    {
        float Progress { get; }
        string Message { get; }
        IList<Diagnostic> Diagnostics { get; }
    }
}
