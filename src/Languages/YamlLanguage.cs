/*
 * Defines YAML as a non-executable text language. It reports a fixed identity, selects files
 * through the YAML storage filters, and creates PlainText documents tied to this language. Either
 * CreateLibrary call throws NotImplementedException, so YAML code carries no libraries.
 */
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Storage;

#nullable enable

namespace Rhino.Runtime.Code.Languages;

public sealed class YamlLanguage : Language<PlainText>
{
  public YamlLanguage()
  {
  }

  #region Properties

  public override LanguageIdentity Id { get; } = new
  (
    "Yaml",
    "rhinocode.builtin.yaml",
    new Version(1, 0)
  );

  public override LanguageCapabilities Capabilities { get; } = (
    LanguageCapabilities.NonExecutableText
  );

  public override IEnumerable<IStorageFilter> StorageFilters { get; } = (
    StorageExtensionLanguageSpecifier.YamlSpecifiers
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
