/*
 * An exception carrying the fixed message "Data Error" for SevenZip code.
 */
namespace SevenZip
{
    using System;

    internal class DataErrorException : ApplicationException
    {
        public DataErrorException() : base("Data Error")
        {
        }
    }
}
