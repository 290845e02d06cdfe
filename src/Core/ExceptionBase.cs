using System;

namespace RSSTray.Core
{
    /// <summary>
    /// The program's own failures; a feed scan catches these and keeps what it gathered.
    /// </summary>
    public class ExceptionBase : Exception
    {
        public ExceptionBase(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
