/*
 * Fills a TextMeshPro label with one randomly chosen line when the object starts. Start looks up
 * the TextMeshPro on the same GameObject, and only when it exists does StartAction pick from
 * messagesSelf or messagesTarg, depending on m_messageType.
 */
using System;
using UnityEngine;
using Landfall.TABS;
using TMPro;

namespace RemovedContentMod
{
    public class ChatBubbleObject : MonoBehaviour
    {
        private TextMeshPro tmpro;
        /// <summary>
        /// Selects which of the two message arrays StartAction draws from.
        /// </summary>
        public enum MessageType
        {
            Self,
            Target
        }
        public MessageType m_messageType;
        public string[] messagesSelf;
        public string[] messagesTarg;
        void Start()
        {
            tmpro = GetComponent<TextMeshPro>();
            if (!tmpro)
            {
                Debug.Log(this.gameObject.name + " NGh HOW??????Application.Quit() Application.Quit()!!!");
            }
            if (tmpro)
            {
                StartAction();
            }
        }
        private void StartAction()
        {
            switch (m_messageType)
            {
                case MessageType.Self:
                    // The integer Random.Range excludes its upper bound, so with three messages
                    // the index is 0, 1 or 2.
                    int selfIndex = UnityEngine.Random.Range(0, messagesSelf.Length);
                    tmpro.text = messagesSelf[selfIndex];
                    break;
                case MessageType.Target:
                    int targetIndex = UnityEngine.Random.Range(0, messagesTarg.Length);
                    tmpro.text = messagesTarg[targetIndex];
                    break;
            }
        }
    }
}
