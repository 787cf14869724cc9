/*
 * Stores, in read-only fields, a command string, a callback taking a string array and a list of
 * string arrays, a repeat flag, a timeout and a name.
 */
using System;
using System.Collections.Generic;

public class SQLCommandGetValues
{
    public readonly string Command;
    public readonly Action<string[], List<string[]>> OnComplete;
    public readonly bool Repeat;
    public readonly float Timeout;
    public readonly string Name;

    public SQLCommandGetValues(string command, Action<string[], List<string[]>> onComplete, bool repeat, float timeout, string name)
    {
        Command = command;
        OnComplete = onComplete;
        Repeat = repeat;
        Timeout = timeout;
        Name = name;
    }
}
