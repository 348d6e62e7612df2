/*
 * Adapts IProgress<string> to Serilog by writing each reported message as an Information log
 * entry.
 */
using System;
using Serilog;

namespace Welletec.Calculations.Web.Configurator;

class ProgressLogger : IProgress<string>
{
    private readonly ILogger _Logger;

    public ProgressLogger(ILogger logger) => _Logger = logger;

    public void Report(string value) => _Logger.Information(value);
}
