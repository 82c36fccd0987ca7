/*
 * Turns a message string into colored segments and back into Unity rich text. GetMessageDataList
 * splits the text at marker characters from messageAttributeList. GetMessageBundle wraps one
 * segment in the open and close tags from messageModifierDic, and GetMessageComplete joins all the
 * wrapped segments. NovelBase types text by calling GetMessageBundle on growing prefixes and uses
 * GetMessageComplete for instant display.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TALLENEX.Message {
    /// <summary>
    /// 文章を分割したり、飾り付けしたりする
    /// </summary>
    public static class MessageExtension {
        private class MessageModifier {
            public string messageIn;
            public string messageOut;
            public MessageModifier(string messageIn, string messageOut) {
                this.messageIn = messageIn;
                this.messageOut = messageOut;
            }
        }

        private class MessageAttribute {
            public MessageType messageType;
            public string spritText;
            public MessageAttribute(MessageType messageType, string spritText) {
                this.messageType = messageType;
                this.spritText = spritText;
            }
        }

        /// <summary>
        /// Only RED has tags. GetMessageBundle indexes this dictionary directly, so any other
        /// non-NOMAL type throws KeyNotFoundException.
        /// </summary>
        static Dictionary<MessageType, MessageModifier> messageModifierDic = new Dictionary<MessageType, MessageModifier>() {
            { MessageType.RED, new MessageModifier("<color=red>", "</color>") }
        };

        /// <summary>
        /// Markers are compared with one-character substrings, so each marker must be exactly one
        /// character. The marker itself is dropped from the output.
        /// </summary>
        static List<MessageAttribute> messageAttributeList = new List<MessageAttribute>() {
            { new MessageAttribute(MessageType.RED, "@")}
        };

        /// <summary>
        /// 文章から装飾を分割し、戻り値として返す
        /// </summary>
        /// <returns>The message data list.</returns>
        /// <param name="message">Message.</param>
        public static List<MessageData> GetMessageDataList(string message) {
            List<MessageData> resultList = new List<MessageData>();

            string alreadyMessage = string.Empty; // これまでの文章
            bool colorChange = false; // 色変更が起こっているか判断する変数

            for (int i = 0; i < message.Length; i++) {
                string currentMessage = message.Substring(i, 1);
                bool isNext = false;
                MessageType messageType = MessageType.NOMAL;

                // The loop does not break, so if two entries shared a marker the later type would
                // win.
                for (int j = 0; j < messageAttributeList.Count; j++) {
                    if (currentMessage == messageAttributeList[j].spritText) {
                        isNext = true;
                        messageType = messageAttributeList[j].messageType;
                    }
                }

                // 色変更のを検知した場合
                if (isNext) {
                    // これまで貯まった文章がある場合
                    if (alreadyMessage != string.Empty) {
                        // 文章のタイプをセットする
                        resultList.Add(new MessageData(alreadyMessage, colorChange ? messageType : MessageType.NOMAL));
                        alreadyMessage = string.Empty;
                    }

                    // Markers alternate between opening and closing. Text flushed at an opening
                    // marker is NOMAL, and text flushed at a closing marker takes the marker's
                    // type. For "ab@cd@e" this gives ab as NOMAL, cd as RED, and e as NOMAL after
                    // the loop. Back-to-back markers flush nothing but still toggle.
                    colorChange = !colorChange;
                    continue;
                }

                // これまでの文章に次の文章を付け足す
                alreadyMessage += currentMessage;
            }

            // 最後までMessageTypeが通常のままの文章がある場合
            if (alreadyMessage != string.Empty) {
                // Text after an unclosed marker is also NOMAL, so "ab@cd" yields two plain
                // segments. An empty message yields an empty list.
                resultList.Add(new MessageData(alreadyMessage, MessageType.NOMAL));
            }

            return resultList;
        }

        /// <summary>
        /// 文字の指定をはめ込む
        /// </summary>
        /// <returns>The message bundle.</returns>
        /// <param name="column">Column.</param>
        /// <param name="messageType">Message type.</param>
        public static string GetMessageBundle(string column, MessageType messageType) {
            if (messageType == MessageType.NOMAL) {
                return column;
            }

            MessageModifier current = messageModifierDic[messageType];
            return current.messageIn + column + current.messageOut;
        }

        /// <summary>
        /// 完全な解読済み文章を返す
        /// </summary>
        /// <returns>The message complete.</returns>
        /// <param name="messageDataList">Message data list.</param>
        public static string GetMessageComplete(List<MessageData> messageDataList) {
            string message = string.Empty;
            for (int i = 0; i < messageDataList.Count; i++) {
                // For "ab@cd@e" this produces ab<color=red>cd</color>e.
                message += GetMessageBundle(messageDataList[i].message, messageDataList[i].messageType);
            }
            return message;
        }

        public static string GetMessageComplete(string message) {
            return GetMessageComplete(GetMessageDataList(message));
        }
    }
}
