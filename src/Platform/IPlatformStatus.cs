/*
 * Adds a StatusChanged event that passes the platform and progress args.
 */
namespace Rhino.Runtime.Code.Platform
{
    public interface IPlatformStatus : IProgressStatus
    {
        event PlatformStatusEventHandler StatusChanged;
    }
}
