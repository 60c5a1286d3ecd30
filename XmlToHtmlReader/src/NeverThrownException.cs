/*
 * Exception type whose only constructor is private, so only its own code can create one.
 */
using System;

namespace XmlToHtmlReader
{
    internal class NeverThrownException : Exception
    {
        private NeverThrownException()
        { }
    }
}
