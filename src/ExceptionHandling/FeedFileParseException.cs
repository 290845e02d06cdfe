using System;
using RSSTray.Core;

namespace RSSTray.ExceptionHandling
{
    /// <summary>
    /// A history file could not be read or written.
    /// </summary>
    public class FeedFileParseException : ExceptionBase
    {
        public FeedFileParseException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
