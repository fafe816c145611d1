/*
 * Routes Microsoft.Extensions.Logging output to StaticLogger.logger. EtwLoggerFactory.Create
 * builds an ILoggerFactory whose one provider is an EtwLoggerFactory, and that provider hands out
 * a new EtwILoggerWrapper for each category name. Each wrapper formats the message with its level
 * and category and picks the matching Send method by level.
 */
using Microsoft.Extensions.Logging;
using System;


namespace UIUtils.Logging
{
    public class EtwILoggerWrapper : ILogger
    {
        private readonly string _categoryName;
        public EtwILoggerWrapper(string name)
        {
            _categoryName = name;
        }

        IDisposable ILogger.BeginScope<TState>(TState state)
        {
            // Scope state is dropped and never shows up in messages.
            return null;
        }

        /// <summary>
        /// Every level reports enabled, so the switch in Log decides what is written.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // For example, level Warning, category "Net" and text "x" give "Warning: Net - x".
            var msg = $"{logLevel}: {_categoryName} - {formatter(state, exception)}";
            switch (logLevel)
            {
                // Trace and Debug share the verbose channel, as Critical and Error share the error
                // channel.
                case LogLevel.Trace:
                case LogLevel.Debug:
                    StaticLogger.logger.SendVerbose(msg);
                    break;
                case LogLevel.Information:
                    StaticLogger.logger.SendInfo(msg);
                    break;
                case LogLevel.Warning:
                    StaticLogger.logger.SendWarn(msg);
                    break;
                case LogLevel.Critical:
                case LogLevel.Error:
                    StaticLogger.logger.SendError(msg);
                    break;
                // LogLevel.None and any undefined level are written nowhere.
                default:
                    break;
            }
        }
    }

    public class EtwLoggerFactory : ILoggerProvider, IDisposable
    {
        public ILogger CreateLogger(string categoryName) => new EtwILoggerWrapper(categoryName);

        public static ILoggerFactory Create() => LoggerFactory.Create(builder => builder.AddProvider(new EtwLoggerFactory()));
        public void Dispose()
        {

        }

        /// <summary>
        /// With the constructor private, instances come only from inside this class, as in Create.
        /// </summary>
        private EtwLoggerFactory()
        {
        }
    }
}
