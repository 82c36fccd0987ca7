/*
 * Defines two message styles, NOMAL and RED.
 */
namespace TALLENEX.Message
{
    public enum MessageType
    {
        NOMAL,
        RED
    }
}
