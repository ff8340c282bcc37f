/*
 * Exception type usable only inside its own assembly, since it has no access modifier;
 * constructors hand message and cause to Exception.
 */
using System;

namespace SellOutApp.Core.Model
{
    class SelloutException : Exception
    {
        public SelloutException()
        {
        }

        public SelloutException(string message) : base(message)
        {
        }

        public SelloutException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
