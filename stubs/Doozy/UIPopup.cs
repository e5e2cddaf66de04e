// Stand-in for Doozy UI popups: popups registered by name are instantiated by GetPopup, shown at once or through the manager's queue, and destroyed when hidden; every show and hide raises OnAnyPopupVisibilityChange.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Doozy.Engine.UI
{
    public class UIPopup : MonoBehaviour
    {
        static readonly Dictionary<string, UIPopup> s_Registered = new Dictionary<string, UIPopup>();

        static UIPopup() { EngineLoop.ResetHook += () => { s_Registered.Clear(); VisiblePopups.Clear(); }; }

        public static List<UIPopup> VisiblePopups { get; } = new List<UIPopup>();
        public static event Action OnAnyPopupVisibilityChange;

        public string PopupName;
        public bool AddToPopupQueue, DuplicatesAllowedInQueue, OnlyOneInstance;
        VisibilityState Visibility = VisibilityState.NotVisible;
        public bool IsShowing => Visibility == VisibilityState.Showing;
        public bool IsVisible => Visibility == VisibilityState.Visible;

        // Host side: what the popup database holds.
        public static void Register(string popupName, UIPopup prefab) => s_Registered[popupName] = prefab;

        public static UIPopup GetPopup(string popupName)
        {
            if (popupName == null || !s_Registered.TryGetValue(popupName, out var prefab) || prefab == null) return null;
            var popup = Instantiate(prefab);
            popup.PopupName = popupName;
            return popup;
        }

        public static void HidePopup(string popupName, bool instantAction)
        {
            foreach (var popup in VisiblePopups.ToArray())
                if (popup.PopupName == popupName) popup.Hide(instantAction);
        }

        internal void Show(bool instantAction = false)
        {
            // instantAction is ignored and the popup goes straight to Visible, so IsShowing never
            // becomes true in this stub; a Doozy popup passes through Showing while its show
            // animation plays, unless the action is instant.
            Visibility = VisibilityState.Visible;
            if (!VisiblePopups.Contains(this)) VisiblePopups.Add(this);
            OnAnyPopupVisibilityChange?.Invoke();
        }

        public void Hide(bool instantAction = false)
        {
            if (Visibility == VisibilityState.NotVisible) return;
            Visibility = VisibilityState.NotVisible;
            VisiblePopups.Remove(this);
            // Hiding ignores instantAction and destroys the popup object at once; Doozy plays the
            // hide animation first, unless the action is instant.
            Destroy(gameObject);
            UIPopupManager.OnHidden(this);
            OnAnyPopupVisibilityChange?.Invoke();
        }
    }

    public class UIPopupQueueData
    {
        public UIPopup Popup;
    }

    public static class UIPopupManager
    {
        static UIPopupManager() { EngineLoop.ResetHook += ForceClearQueue; }

        /// <summary>The popup shown from the queue stays its first entry until it hides.</summary>
        public static List<UIPopupQueueData> PopupQueue { get; } = new List<UIPopupQueueData>();
        public static UIPopup CurrentVisibleQueuePopup { get; set; }
        public static bool QueueIsEmpty => PopupQueue.Count == 0;

        public static bool IsInQueue(string popupName) => PopupQueue.Exists(d => d.Popup != null && d.Popup.PopupName == popupName);

        public static void ShowPopup(UIPopup popup, bool addToPopupQueue, bool instantAction)
        {
            if (!addToPopupQueue) { popup.Show(instantAction); return; }
            PopupQueue.Add(new UIPopupQueueData { Popup = popup });
            if (CurrentVisibleQueuePopup == null) ShowNextInQueue();
        }

        public static void ForceClearQueue()
        {
            PopupQueue.Clear();
            CurrentVisibleQueuePopup = null;
        }

        internal static void OnHidden(UIPopup popup)
        {
            if (PopupQueue.Count == 0 || PopupQueue[0].Popup != popup) return;
            PopupQueue.RemoveAt(0);
            CurrentVisibleQueuePopup = null;
            ShowNextInQueue();
        }

        static void ShowNextInQueue()
        {
            PopupQueue.RemoveAll(d => d.Popup == null);
            if (PopupQueue.Count == 0) return;
            CurrentVisibleQueuePopup = PopupQueue[0].Popup;
            CurrentVisibleQueuePopup.Show();
        }
    }
}
