/*
 * Sends editing requests through an EditWidgetContext bound to a code object whose language comes
 * from its hash-bang line. The context's Diagnose, Format, hover, completion and signature calls
 * go to the language's support, and the results are written back into the code. Options set on the
 * context decide which requests run. A language that can only diagnose makes the other requests
 * throw. The last test checks the operators that layer EditorOptions and EditorTheme values.
 */
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using Xunit;

namespace Rhino.Runtime.Code.Tests.Editing;

[Collection("host")]
public class EditSupportTests
{
  public EditSupportTests() => Host.Start();

  /// <summary>
  /// All four request switches are on, so no request is skipped because of options.
  /// </summary>
  static readonly EditorOptions s_allOn = new() { Diagnostics = true, Formatting = true, Hover = true, Completion = true };

  /// <summary>
  /// Puts a hash-bang line naming the language's taxon in front of the body, so CreateCode picks
  /// that language.
  /// </summary>
  static Code CreateCode(EditLanguage language, string body) => RhinoCode.CreateCode($"#! {language.Id.Taxon}\n{body}");

  [Fact]
  public async Task EditContextRunsRequestsThroughTheSupport()
  {
    var code = CreateCode(EditLanguage.Full, "say  hello");
    Assert.Same(EditLanguage.Full, code.Language);
    using var context = new EditWidgetContext(code, s_allOn);

    await context.Diagnose();
    Assert.Equal("ED1", Assert.Single(code.Diagnostics).Id);

    await context.Format();
    // Format replaces the code text: the sample support collapses the double space and leaves the
    // hash-bang line as it was.
    Assert.Equal($"#! {EditLanguage.Full.Id.Taxon}\nsay hello", (string)code.Text);

    // Each position-based request returns one item whose text echoes the offset it was asked for.
    Assert.Equal("hover 5", Assert.Single(await context.HoverAt(5)).Text);
    Assert.Equal("word 6", Assert.Single(await context.CompleteAt(6)).Text);
    Assert.Equal("sig 7", Assert.Single(await context.SignatureAt(7)).Text);

    // with diagnostics switched off, a diagnose clears what the last one set
    await context.SetOptions(s_allOn | new EditorOptions { Diagnostics = false });
    await context.Diagnose();
    Assert.Empty(code.Diagnostics);

    // only the diagnose options change
    await context.SetOptions(new EditorOptions { DiagnoseOptions = new DiagnoseOptions { Hints = false } });
  }

  [Fact]
  public async Task SupportWithoutCapabilityRefusesTheRequest()
  {
    var code = CreateCode(EditLanguage.DiagnoseOnly, "say  hello");
    using var context = new EditWidgetContext(code, s_allOn);

    await context.Diagnose();
    Assert.Single(code.Diagnostics);

    // The context reports a missing capability as LanguageFeatureNotSupportedException, while
    // calling the support's Format directly throws NotImplementedException.
    await Assert.ThrowsAsync<LanguageFeatureNotSupportedException>(() => context.Format());
    await Assert.ThrowsAsync<LanguageFeatureNotSupportedException>(() => context.HoverAt(0));
    await Assert.ThrowsAsync<LanguageFeatureNotSupportedException>(() => context.CompleteAt(0));
    await Assert.ThrowsAsync<LanguageFeatureNotSupportedException>(() => context.SignatureAt(0));
    Assert.Throws<NotImplementedException>(() => code.Language.Support.Format(SupportRequest.Empty, code, FormatOptions.Empty));
  }

  [Fact]
  public void OptionsAndThemeMergeLayerByLayer()
  {
    var defaults = new EditorOptions
    {
      LineNumbers = true, WhiteSpaceIndentSize = 4,
      DiagnoseOptions = new DiagnoseOptions { Errors = true, Warnings = true },
    };
    var user = new EditorOptions
    {
      LineNumbers = false, MiniMap = true,
      DiagnoseOptions = new DiagnoseOptions { Warnings = false },
    };

    // `|` takes each setting from the right side when it is set there, and from the left
    // otherwise; nested DiagnoseOptions merge the same way, so Errors comes from defaults and
    // Warnings from user.
    var merged = defaults | user;
    Assert.Equal(false, merged.LineNumbers);
    Assert.Equal(true, merged.MiniMap);
    Assert.Equal(4, merged.WhiteSpaceIndentSize);
    Assert.Equal(new DiagnoseOptions { Errors = true, Warnings = false }, merged.DiagnoseOptions);
    // For these two layers, + and ^ give the same result as |.
    Assert.Equal(merged, defaults + user);
    Assert.Equal(merged, defaults ^ user);

    // what the user changed, and what both layers agree on
    Assert.Equal(new EditorOptions { LineNumbers = false, MiniMap = true, DiagnoseOptions = new DiagnoseOptions { Warnings = false } }, user - defaults);
    // `&` keeps only settings that both sides set to equal values: merged and defaults agree on
    // the indent size 4 and on Errors, but not on LineNumbers or Warnings.
    Assert.Equal(new EditorOptions { WhiteSpaceIndentSize = 4, DiagnoseOptions = new DiagnoseOptions { Errors = true } }, merged & defaults);

    var dark = new EditorTheme { Appearance = Appearance.Dark, ErrorLine = new Color(255, 255, 0, 0) };
    var light = new EditorTheme { Appearance = Appearance.Light, Font = new Font("Mono", 12) };
    var theme = dark | light;
    Assert.Equal(Appearance.Light, theme.Appearance);
    Assert.Equal(new Font("Mono", 12), theme.Font);
    Assert.Equal(new Color(255, 255, 0, 0), theme.ErrorLine);
    // Appearance differs and ErrorLine is set only in dark, so both stay; Font is set only in
    // light, so it drops out.
    Assert.Equal(new EditorTheme { Appearance = Appearance.Dark, ErrorLine = new Color(255, 255, 0, 0) }, dark - light);
    // light | dark gives Dark with the same font and error line, so when it is intersected with
    // theme only Appearance drops out.
    Assert.Equal(new EditorTheme { Font = new Font("Mono", 12), ErrorLine = new Color(255, 255, 0, 0) }, theme & (light | dark));
  }
}
