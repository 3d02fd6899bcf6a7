/*
 * Holds one read-only platform option: whether internet access is allowed.
 */
namespace Rhino.Runtime.Code.Platform
{
    public interface IPlatformOptions
    {
        bool CanAccessInternet { get; }
    }
}
