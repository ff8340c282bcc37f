/*
 * Public exception type that code outside the assembly can catch; each constructor passes its
 * arguments straight to Exception.
 */
using System;

namespace SellOutApp.Core.Model
{
    public class WarrantyCheckException : Exception
    {
        public WarrantyCheckException()
        {
        }

        public WarrantyCheckException(string message) : base(message)
        {
        }

        /// <summary>
        /// The wrapped exception stays available as InnerException.
        /// </summary>
        public WarrantyCheckException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
