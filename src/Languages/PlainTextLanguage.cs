/*
 * Defines the plain-text language: a non-executable language that reports a fixed identity,
 * matches files through the plain-text storage filters, and creates PlainText documents bound to
 * itself. Both CreateLibrary overloads throw NotImplementedException, so no library can be
 * attached to it.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Storage;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public sealed class PlainTextLanguage : Language<PlainText>
{
  public PlainTextLanguage()
  {
  }

  #region Properties

  public override LanguageIdentity Id { get; } = new
  (
    "Plain Text",
    "rhinocode.builtin.text",
    new Version(1, 0)
  );

  public override LanguageCapabilities Capabilities { get; } = (
    LanguageCapabilities.NonExecutableText
  );

  public override IEnumerable<IStorageFilter> StorageFilters { get; } = (
    StorageExtensionLanguageSpecifier.PlainTextSpecifiers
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
