/*
 * An exception carrying the fixed message "Invalid Parameter" for SevenZip code.
 */
namespace SevenZip
{
    using System;

    internal class InvalidParamException : ApplicationException
    {
        public InvalidParamException() : base("Invalid Parameter")
        {
        }
    }
}
