/*
 * An exception that carries a Details string alongside its message.
 */
using System;

namespace AweSyncLib
{
    public class AwesyncException : Exception
    {
        public AwesyncException(string message, string details)
            : base(message)
        {
            Details = details;
        }

        public string Details { get; }
    }
}
