/*
 * Pairs a piece of text with its MessageType; both fields are readonly and set once in the
 * constructor.
 */
namespace TALLENEX.Message
{
    /// <summary>
    /// 装飾ごとに分割した文章の一かたまり
    /// </summary>
    public class MessageData
    {
        public readonly string message;
        public readonly MessageType messageType;

        public MessageData(string message, MessageType messageType)
        {
            this.message = message;
            this.messageType = messageType;
        }
    }
}
