/*
 * Pairs a Command value with a context string, which is empty when omitted.
 */
namespace Doublsb.Dialog
{
    public class DialogCommand
    {
        public Command Command;
        public string Context;

        public DialogCommand(Command command, string context = "")
        {
            Command = command;
            Context = context;
        }
    }
}
