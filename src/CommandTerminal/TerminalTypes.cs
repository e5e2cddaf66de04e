/*
 * Holds the data types of a command terminal: a command's handler with argument-count limits and
 * help and hint texts, a log entry with its type, message and stack trace, and the terminal's
 * display state.
 */
using System;

namespace CommandTerminal
{
    public struct CommandInfo
    {
        /// <summary>
        /// Handler for the command; it receives the parsed arguments as an array.
        /// </summary>
        public Action<CommandArg[]> proc;
        public int max_arg_count;
        public int min_arg_count;
        public string help;
        public string hint;
    }

    public struct LogItem
    {
        public TerminalLogType type;
        public string message;
        public string stack_trace;
    }

    public enum TerminalLogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Message = 3,
        Exception = 4,
        Input = 5,
        ShellMessage = 6
    }

    public enum TerminalState
    {
        /// <summary>
        /// Close is the zero value, so a default TerminalState reads as closed.
        /// </summary>
        Close = 0,
        OpenSmall = 1,
        OpenFull = 2
    }
}
