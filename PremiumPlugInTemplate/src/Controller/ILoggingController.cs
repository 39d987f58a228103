/*
 * Exposes the logger factory that components get their loggers from.
 */
using Dial.Infrastructure.Logging;

namespace PremiumPlugInTemplate.Controller
{
    public interface ILoggingController
    {
        ILoggerFactory Factory { get; }
    }
}
