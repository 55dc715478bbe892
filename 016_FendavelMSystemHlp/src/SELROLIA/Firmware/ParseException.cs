/*
 * Exception type with only a parameterless constructor, so it carries no message.
 */
using System;

namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    public class ParseException : ApplicationException
    {
        public ParseException()
        {
        }
    }
}
