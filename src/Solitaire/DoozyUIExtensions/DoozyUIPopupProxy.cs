/*
 * Wraps Doozy UI popup calls so popups can be shown or hidden by name, with an on/off flag that
 * gates the show methods and the parameterless HidePopup. Each show method validates the name,
 * fetches the popup with UIPopup.GetPopup, logs and returns on failure, and then hands the popup
 * to UIPopupManager.ShowPopup with its own queue and instant flags. The parameterless overloads
 * read the serialized name reference. HideAllPopups hides the current queue popup first and then
 * empties the rest of the queue.
 */
using Doozy.Engine.UI;
using ScriptableObjectArchitecture;
using System.Collections.Generic;
using UnityEngine;

namespace Solitaire.DoozyUIExtensions
{
    public class DoozyUIPopupProxy : MonoBehaviour 
    {
        /// <summary>
        /// Name used by the parameterless ShowPopup and HidePopup; both do nothing when this
        /// reference is null.
        /// </summary>
        [SerializeField] private StringReference popupName;
        /// <summary>
        /// When false, every show method and the parameterless HidePopup return at once; the string
        /// hide methods and HideAllPopups ignore it.
        /// </summary>
        [SerializeField] private bool isEnabled = true;

        #region Public Methods

        public void ShowPopup(string popupName)
        {
            if (!isEnabled)
                return;

            if (string.IsNullOrEmpty(popupName))
            {
                Debug.LogError("[DoozyProxy] Failed to show popup. Name is null or empty!");
                return;
            }

            UIPopup popup = UIPopup.GetPopup(popupName);

            if (popup == null)
            {
                Debug.LogError($"[DoozyProxy] Failed to show popup. Reference to popup by name {popupName} is null!");
                return;
            }

            bool addToPopupQueue = popup.AddToPopupQueue;
            bool isInQueue = UIPopupManager.IsInQueue(popup.PopupName);
            bool isShowing = popup.IsShowing;

            // Rejects a duplicate. For example, with duplicates disallowed, AddToPopupQueue true
            // and the name already queued, (true & true) | false is true. The popup object just
            // fetched is then destroyed instead of shown. A single-instance popup that is already
            // visible is rejected the same way.
            if ((!popup.DuplicatesAllowedInQueue && ((addToPopupQueue & isInQueue) | isShowing)) || (popup.OnlyOneInstance && popup.IsVisible))
            {
                Destroy(popup.gameObject);
                return;
            }

            UIPopupManager.ShowPopup(popup, addToPopupQueue, false);
        }

        public void ShowPopup()
        {
            if (!isEnabled)
                return;

            if (popupName != null)
                ShowPopup(popupName.Value);
        }

        public void ForceShowPopup(string popupName)
        {
            if (!isEnabled)
                return;

            if (string.IsNullOrEmpty(popupName))
            {
                Debug.LogError("[DoozyProxy] Failed to show popup. Name is null or empty!");
                return;
            }

            UIPopup popup = UIPopup.GetPopup(popupName);

            if (popup == null)
            {
                Debug.LogError($"[DoozyProxy] Failed to show popup. Reference to popup by name {popupName} is null!");
                return;
            }

            // Passes false for the queue flag, so it skips both the queue and the duplicate checks
            // that ShowPopup makes.
            UIPopupManager.ShowPopup(popup, false, false);
        }

        public void ShowPopupInstant(string popupName)
        {
            if (!isEnabled)
                return;

            if (string.IsNullOrEmpty(popupName))
            {
                Debug.LogError("[DoozyProxy] Failed to show popup. Name is null or empty!");
                return;
            }

            UIPopup popup = UIPopup.GetPopup(popupName);

            if (popup == null)
            {
                Debug.LogError($"[DoozyProxy] Failed to instantly show popup. Reference to popup by name {popupName} is null!");
                return;
            }

            bool addToPopupQueue = popup.AddToPopupQueue;
            bool isInQueue = UIPopupManager.IsInQueue(popup.PopupName);

            // Only a queued popup that is already in the queue is skipped; the showing and
            // single-instance checks of ShowPopup are not made here.
            if (addToPopupQueue && isInQueue)
            {
                return;
            }

            UIPopupManager.ShowPopup(popup, addToPopupQueue, true);
        }

        public void HidePopup()
        {
            if (!isEnabled)
                return;

            if (popupName != null)
                HidePopup(popupName.Value);
        }

        public void HidePopup(string popupName)
        {
            if (string.IsNullOrEmpty(popupName))
            {
                Debug.LogError("[DoozyProxy] Failed to hide popup. Name is null or empty!");
                return;
            }

            UIPopup.HidePopup(popupName, false);
        }

        public void InstantHidePopup(string popupName)
        {
            if (string.IsNullOrEmpty(popupName))
            {
                Debug.LogError("[DoozyProxy] Failed to hide popup. Name is null or empty!");
                return;
            }

            UIPopup.HidePopup(popupName, true);
        }

        public void HideAllPopups()
        {
            if (UIPopupManager.CurrentVisibleQueuePopup != null)
            {
                UIPopupManager.CurrentVisibleQueuePopup.Hide(false);
                // Reset after hiding so the manager no longer treats this popup as the active
                // queue entry.
                UIPopupManager.CurrentVisibleQueuePopup = null;
            }

            ClearQueueAfterCurrentPopup();
        }

        public void SetPopupAsCurrentlyVisible(UIPopup popup)
        {
            UIPopupManager.CurrentVisibleQueuePopup = popup;
        }

        public void ClearQueueAfterCurrentPopup()
        {
            List<UIPopupQueueData> queue =  UIPopupManager.PopupQueue;

            if (queue.Count > 0)
            {
                // The first entry is dropped without being hidden; only the entries after it get
                // Hide calls below.
                queue.RemoveAt(0);
            }

            if (queue == null) 
                return;

            for (int index = 0; index < queue.Count; index++)
            {
                // Null entries, or entries with no popup, are skipped, but the Clear below still
                // removes them.
                if (queue[index] != null && queue[index].Popup != null)
                    queue[index].Popup.Hide(false);
            }


            UIPopupManager.PopupQueue.Clear();
        }

        public void SetEnableState(bool state)
        {
            isEnabled = state;
        }

        public void SetPopupName(string name)
        {
            // Changes the name the parameterless overloads will use on later calls.
            popupName.Value = name;
        }

        #endregion
    }
}
