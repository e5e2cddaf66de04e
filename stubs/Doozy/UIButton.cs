// Stand-in for Doozy's UIButton: a click runs its OnClick event while the button is interactable.
using UnityEngine;
using UnityEngine.Events;

namespace Doozy.Engine.UI
{
    public class UIButton : MonoBehaviour
    {
        public UnityEvent OnClick = new UnityEvent();
        public bool Interactable { get; set; } = true;

        public void ExecuteClick(bool debug = false)
        {
            if (Interactable) OnClick.Invoke();
        }
    }
}
