/*
 * Error type thrown when a value can't be turned into JSON or read back from it.
 */
using System;

namespace Prinelix.Serialization.Json
{
    public class JSerializerException : Exception
    {
        public JSerializerException(string message) : base(message)
        {
        }
    }
}
