/*
 * Exception that carries only a message, with no code or extra data.
 */
using System;

namespace IXVOTRA.Updater
{
    internal class IBoardException : Exception
    {
        public IBoardException(string message) : base(message)
        {
        }
    }
}
