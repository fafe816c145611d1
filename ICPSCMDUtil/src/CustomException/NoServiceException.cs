using System;

namespace CustomException
{
    /// <summary>
    /// Thrown when the back end a command needs (the connect service or the network service) is
    /// not available or not ready, so callers can tell it apart from a failed command.
    /// </summary>
    public class NoServiceException : Exception
    {
        public NoServiceException(string message) : base(message)
        {
        }
    }
}
