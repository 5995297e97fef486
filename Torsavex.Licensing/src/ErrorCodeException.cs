/*
 * Defines an exception that carries an optional integer code, which the Message override combines
 * with the base message through a format string.
 */
using System;

sealed class ErrorCodeException : Exception
{

    int code;
    public int Code
    {
        get { return code; }
    }

    public ErrorCodeException(string message)
        : base(message)
    {
    }


    public ErrorCodeException(string message, int code)
        : base(message)
    {
        this.code = code;
    }


    public override string Message
    {
        get
        {
            return string.Format("boogbhlldpfk", Code, base.Message);
        }
    }

}
