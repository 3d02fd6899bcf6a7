/*
 * Sends telemetry as an action and a source string, optionally with a typed payload.
 */
using Rhino.Runtime.Code.Platform;

namespace Rhino.Runtime.Code.Platform
{
    public interface ITelemetry
    {
        void Send(string action, string source);
        void Send<TValue>(string action, string source, TValue payload);
    }
}
