using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
    [AddComponentMenu("GameEngine2/TextStrategies/Messaging/MessageStrategy")]
    public class MessageStrategy : AMessageStrategy
    {
        /// <summary>
        /// The message display object container.
        /// </summary>
        protected GameObject messageObject;
        /// <summary>
        /// The string message container.
        /// </summary>
        protected string messageText = string.Empty;

        /// <summary>
        /// Initializes the message strategy..
        /// </summary>
        /// <returns>The init.</returns>
        /// <remarks>Inherited By AViewStrategy</remarks>
        public override IEnumerator Init()
        {
            // perform any additional data setup
            SetTextMesh();
            yield return null;
        }

        #region helpers

        /// <summary>
        /// Gets a tk2dTextMesh component, if it exists.
        /// </summary>
        protected void GetTextMeshComponent()
        {
            // The component on the message object itself takes precedence over any found in its
            // children.
            TextMesh = MessageObject.GetComponent<tk2dTextMesh>();
            if (TextMesh == null)
            {
                TextMesh = MessageObject.GetComponentInChildren<tk2dTextMesh>();
            }
        }

        /// <summary>
        /// Gets a TextMeshPro component, if it exists.
        /// </summary>
        protected void GetTextMeshProComponent()
        {
            // As with the tk2d mesh, a TextMeshPro on the object itself is preferred over one in
            // its children.
            TextMeshPro = MessageObject.GetComponent<TMPro.TextMeshPro>();
            if (TextMeshPro == null)
            {
                TextMeshPro = MessageObject.GetComponentInChildren<TMPro.TextMeshPro>();
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the message display object container.
        /// </summary>
        /// <value>The message display object container.</value>
        public override GameObject MessageObject
        {
            get
            {
                return messageObject;
            }
            set
            {
                messageObject = value;
            }
        }

        /// <summary>
        /// Gets or sets the message string container.
        /// </summary>
        /// <value>The message string container.</value>
        public override string MessageText
        {
            get
            {
                return messageText;
            }
            set
            {
                messageText = value;
            }
        }

        /// <summary>
        /// Hides the message.
        /// </summary>
        /// <returns>handled ok.</returns>
        /// <remarks>Inherited By AMessageStrategy</remarks>
        public override IEnumerator HideMessage()
        {
            // Hide and show act on both text components when both exist, and need at least one of
            // them, which SetTextMesh finds during Init.
            if ((TextMesh == null) && (TextMeshPro == null))
            {
                System.Diagnostics.Trace.TraceError("[HideMessage] Text Mesh has no valid reference.");
                yield break;
            }

            if (TextMesh != null)
            {
                TextMesh.gameObject.SetActive(false);
            }

            if (TextMeshPro != null)
            {
                TextMeshPro.gameObject.SetActive(false);
            }

            yield return null;
        }

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <returns>handled ok.</returns>
        /// <remarks>Inherited By AMessageStrategy</remarks>
        public override IEnumerator ShowMessage()
        {
            if ((TextMesh == null) && (TextMeshPro == null))
            {
                System.Diagnostics.Trace.TraceError("[ShowMessage] Text Mesh has no valid reference.");
                yield break;
            }

            if (TextMesh != null)
            {
                tk2dTextMeshUtils.SetText(TextMesh, MessageText);
                TextMesh.gameObject.SetActive(true);
            }

            if (TextMeshPro != null)
            {
                TextMeshPro.SetText (MessageText);
                TextMeshPro.gameObject.SetActive (true);
            }

            yield return null;
        }

        /// <summary>
        /// Sets the text mesh components..
        /// </summary>
        /// <remarks>Inherited By AMessageStrategy</remarks>
        public override void SetTextMesh()
        {
            // With no message object assigned, neither text component is looked up, so later show
            // and hide calls only log an error.
            if (MessageObject == null)
            {
                return;
            }

            GetTextMeshComponent();
            GetTextMeshProComponent();
        }
    }
}
