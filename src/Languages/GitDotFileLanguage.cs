/*
 * Defines git dot-files as a non-executable text language. It reports a fixed display name, id and
 * version, claims files through the git dot-file storage filters, and opens each file as a
 * PlainText document bound to this language. Creating a library from a Uri or a name throws
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Storage;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public sealed class GitDotFileLanguage : Language<PlainText>
{
  public GitDotFileLanguage()
  {
  }

  #region Properties

  public override LanguageIdentity Id { get; } = new
  (
    "Git DotFile",
    "rhinocode.builtin.gitDotFile",
    new Version(1, 0)
  );

  public override LanguageCapabilities Capabilities { get; } = (
    LanguageCapabilities.NonExecutableText
  );

  public override IEnumerable<IStorageFilter> StorageFilters { get; } = (
    StorageExtensionLanguageSpecifier.GitDotFileSpecifiers
  );

  #endregion

  #region Methods

  public override PlainText CreateCode()
  {
    return new PlainText(this);
  }

  public override LanguageLibrary CreateLibrary(Uri uri)
  {
    throw new NotImplementedException();
  }

  public override LanguageSourceLibrary CreateLibrary(string name)
  {
    throw new NotImplementedException();
  }

  #endregion
}
