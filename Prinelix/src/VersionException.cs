/*
 * Exception type that carries only a message, passed on to the base Exception.
 */
using System;

public class VersionException : Exception
{
    public VersionException(string message) : base (message)
    { }
}
