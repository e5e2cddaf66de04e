// Stand-in for I2 Localization's Localize component: sets the text of its object's Text or TMP text from its term, when it starts and whenever the term is set.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        [SerializeField] string mTerm;
        public string Term { get => mTerm; set { mTerm = value; OnLocalize(true); } }

        private void Start() => OnLocalize(true);

        public void OnLocalize(bool Force = false)
        {
            if (string.IsNullOrEmpty(mTerm)) return;
            var translation = LocalizationManager.GetTranslation(mTerm);
            var text = GetComponent<UnityEngine.UI.Text>();
            if (text != null) text.text = translation;
            var tmp = GetComponent<TMPro.TMP_Text>();
            if (tmp != null) tmp.text = translation;
        }
    }
}
