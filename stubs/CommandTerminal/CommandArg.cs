// Stand-in for CommandTerminal's CommandArg: the element type of a command's parsed arguments (no terminal runs here).
namespace CommandTerminal
{
    public struct CommandArg { }
}
