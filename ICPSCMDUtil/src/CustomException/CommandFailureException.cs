using System;

namespace CustomException
{
    /// <summary>
    /// Thrown when a command reached its service but failed; the inner exception, when given,
    /// carries the detail.
    /// </summary>
    public class CommandFailureException : Exception
    {
        public CommandFailureException(string message) : base(message)
        {
        }

        public CommandFailureException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
