namespace Rhino.Runtime.Code.Platform {
  public class PlatformOptions : IPlatformOptions {
    #region Platform Options

    /// <summary>
    /// Gets or sets whether the platform may access the internet.
    /// </summary>
    public bool CanAccessInternet { get; set; } = true;

    #endregion Platform Options
  }
}
