/*
 * Defines JSON as a non-executable text language. It reports a fixed identity, matches files
 * through the JSON storage filters, and creates PlainText documents that point back to this
 * language. Both library factory methods throw NotImplementedException, so JSON code cannot carry
 * libraries.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Storage;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public sealed class JsonLanguage : Language<PlainText>
{
  public JsonLanguage()
  {
  }

  #region Properties

  public override LanguageIdentity Id { get; } = new
  (
    "JSON",
    "rhinocode.builtin.json",
    new Version(1, 0)
  );

  public override LanguageCapabilities Capabilities { get; } = (
    LanguageCapabilities.NonExecutableText
  );

  public override IEnumerable<IStorageFilter> StorageFilters { get; } = (
    StorageExtensionLanguageSpecifier.JSONSpecifiers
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
