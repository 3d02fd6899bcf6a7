/*
 * Read-only description of code: language, title, text, storage and stage storage, environment,
 * input and output parameter templates, and diagnostics; templates compare through IEquatable.
 */
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code
{
    public interface ICodeTemplate : IEquatable<ICodeTemplate>
    {
        LanguageIdentity LanguageId { get; }

        string Title { get; }
        string Text { get; }

        IStorageTemplate Storage { get; }
        IStorageTemplate StageStorage { get; }
        IEnvironTemplate Environ { get; }
        IParamsTemplate Inputs { get; }
        IParamsTemplate Outputs { get; }
        IList<Diagnostic> Diagnostics { get; }
    }
}
