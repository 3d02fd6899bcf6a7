using Rhino.Runtime.Code.Languages;
using Xunit;

namespace Rhino.Runtime.Code.Tests;

[Collection("host")]
public class LanguageTests
{
  public LanguageTests() => Host.Start();

  [Fact]
  public void CreateCodeFromHashBangTextGivesPlainText()
  {
    var text = "#! rhinocode.builtin.text\nhello world";

    var code = RhinoCode.CreateCode(text);

    var plain = Assert.IsType<PlainText>(code);
    Assert.Equal(text, (string)plain.Text);
    Assert.Equal("rhinocode.builtin.text", plain.Language.Id.Taxon.ToString());
  }

  [Fact]
  public void CreateCodeWithoutLanguageIsRefused()
  {
    Assert.Throws<CodeLanguageNotFoundException>(() => RhinoCode.CreateCode("no language names this text"));
    Assert.False(RhinoCode.TryCreateCode("#! no.such.language\n", out var code));
    Assert.Null(code);
  }
}
