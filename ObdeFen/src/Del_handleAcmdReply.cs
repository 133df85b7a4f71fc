/*
 * Callback type carrying a context object, integer result and reply bytes.
 */
namespace ObdeFen
{
    public delegate void Del_handleAcmdReply(object context, int iResult, byte[] baResult);
}
