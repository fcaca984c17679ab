using System;

/// <summary>
/// An exception that is thrown when we want to cause a stack trace, and want to override the vanilla client to do it
/// </summary>
public class IntentionallyCausedException : Exception
{
    public IntentionallyCausedException(string Message)
      : base(Message)
    {

    }
}
