/*
 * Reacts to every popup visibility change by sorting the current popup state into one of three
 * events. Those events are: nothing queued or shown, only watched popups shown, or some other
 * popup shown. The watched names live in checkPopupNames and can change at runtime.
 * ignorePopupNames only matters while a watched popup is visible.
 */
using System;
using System.Collections.Generic;
using Doozy.Engine.UI;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class UIObjectPopupQueueUpdater : MonoBehaviour
{
  [SerializeField]
  private UnityEvent m_OnQueueEmptyAction;
  [SerializeField]
  private UnityEvent m_OnOtherPopupVisible;
  [SerializeField]
  private UnityEvent m_OnCheckPopupVisible;
  [SerializeField]
  private BoolUnityEvent m_PopupVisibleState;
  [SerializeField]
  private List<string> checkPopupNames;
  [SerializeField]
  private List<string> ignorePopupNames;

  public void Awake()
  {
    // Removing the handler before adding it keeps a repeated Awake from subscribing twice to the
    // static event.
    UIPopup.OnAnyPopupVisibilityChange -= new Action(this.UIPopup_OnAnyPopupVisibilityChange);
    UIPopup.OnAnyPopupVisibilityChange += new Action(this.UIPopup_OnAnyPopupVisibilityChange);
  }

  private void OnDestroy()
  {
    // Unsubscribing keeps the static event from calling this component after it is destroyed.
    UIPopup.OnAnyPopupVisibilityChange -= new Action(this.UIPopup_OnAnyPopupVisibilityChange);
  }

  private void UIPopup_OnAnyPopupVisibilityChange() => this.Execute();

  /// <summary>
  /// Reports true when any visible popup is watched, and false when none is or when nothing is
  /// queued or shown. If the watch list is empty while popups are present, it invokes nothing.
  /// </summary>
  public void CheckIsPopupsVisible()
  {
    if (UIPopupManager.QueueIsEmpty && UIPopup.VisiblePopups.Count == 0)
      this.m_PopupVisibleState?.Invoke(false);
    else if (this.checkPopupNames.Count > 0 && UIPopup.VisiblePopups != null && UIPopup.VisiblePopups.Count > 0)
    {
      for (int index = 0; index < UIPopup.VisiblePopups.Count; ++index)
      {
        if (this.checkPopupNames.Contains(UIPopup.VisiblePopups[index].PopupName))
        {
          this.m_PopupVisibleState?.Invoke(true);
          return;
        }
      }
      this.m_PopupVisibleState?.Invoke(false);
    }
  }

  public void Execute()
  {
    if (UIPopupManager.QueueIsEmpty && UIPopup.VisiblePopups.Count == 0)
    {
      this.m_OnQueueEmptyAction?.Invoke();
    }
    else
    {
      // No event fires when there are no watched names, or when popups are queued but none are
      // visible yet.
      if (this.checkPopupNames.Count <= 0 || UIPopup.VisiblePopups == null || UIPopup.VisiblePopups.Count <= 0)
        return;
      bool isCheckPopupVisible = false;
      for (int index = 0; index < UIPopup.VisiblePopups.Count; ++index)
      {
        if (this.checkPopupNames.Contains(UIPopup.VisiblePopups[index].PopupName))
        {
          isCheckPopupVisible = true;
          break;
        }
      }
      for (int index = 0; index < UIPopup.VisiblePopups.Count; ++index)
      {
        // Example: with watched [A] and ignored [B], visible A and B gives OnCheckPopupVisible,
        // because B is ignored while A shows. Visible B alone gives OnOtherPopupVisible.
        if ((!isCheckPopupVisible || this.ignorePopupNames == null || !this.ignorePopupNames.Contains(UIPopup.VisiblePopups[index].PopupName)) && !this.checkPopupNames.Contains(UIPopup.VisiblePopups[index].PopupName))
        {
          this.m_OnOtherPopupVisible?.Invoke();
          return;
        }
      }
      this.m_OnCheckPopupVisible?.Invoke();
    }
  }

  public void TiggerOnCheckPoupVisible() => this.m_OnCheckPopupVisible?.Invoke();

  public void RemovePopupFromList(string popupName)
  {
    if (!this.checkPopupNames.Contains(popupName))
      return;
    this.checkPopupNames.Remove(popupName);
  }

  /// <summary>
  /// Adds the name to checkPopupNames only if it is not already there, so the list stays free of
  /// duplicates.
  /// </summary>
  public void AddPopupFromList(string popupName)
  {
    if (this.checkPopupNames.Contains(popupName))
      return;
    this.checkPopupNames.Add(popupName);
  }
}
