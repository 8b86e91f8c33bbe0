/*
 * Wraps an ILogger so that each message it writes carries the calling member's name. For captures
 * that name through CallerMemberName and returns a MemberLogger. Its Trace, Debug and Info methods
 * all pass through one Log method, which puts "[member] " in front of the message template before
 * handing the args on.
 */
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace EvteTo.Horizon.Client.Infra
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// A logger for the calling member: each message is prefixed with its name.
        /// </summary>
        public static MemberLogger For(this ILogger logger, [CallerMemberName] string member = null)
        {
            return new MemberLogger(logger, member);
        }
    }

    public readonly struct MemberLogger
    {
        private readonly ILogger logger;
        private readonly string member;

        public MemberLogger(ILogger logger, string member)
        {
            this.logger = logger;
            this.member = member;
        }

        public void Trace(string message, params object[] args) => Log(LogLevel.Trace, message, args);

        public void Debug(string message, params object[] args) => Log(LogLevel.Debug, message, args);

        public void Info(string message, params object[] args) => Log(LogLevel.Information, message, args);

        private void Log(LogLevel level, string message, object[] args)
        {
            // A default MemberLogger, or one built over a null logger, writes nothing instead of
            // throwing.
            logger?.Log(level, $"[{member}] {message}", args);
        }
    }
}
