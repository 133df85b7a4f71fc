// Stand-in for SerialPortFixer, outside code that the serial plugin (006, DPRPortConnection) calls
// before it opens a port and that this tree does not hold. On Windows it repairs a COM port's state
// by name; a serial device under Mono has no such state, so here it does nothing.
namespace SolsaLix
{
    internal static class SerialPortFixer
    {
        public static void Execute(string portName)
        {
        }
    }
}
