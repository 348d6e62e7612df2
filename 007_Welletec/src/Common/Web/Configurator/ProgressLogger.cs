/*
 * Turns each progress message reported through IProgress<string> into an Information entry on the
 * wrapped Serilog logger.
 */
using Serilog;
using System;

namespace Welletec.Common.Web.Configurator
{
    internal class ProgressLogger : IProgress<string>
    {
        private readonly ILogger _Logger;

        public ProgressLogger(ILogger logger)
        {
            _Logger = logger;
        }

        public void Report(string value)
        {
            _Logger.Information(value);
        }
    }
}
