/*
 * Marks a UILabel in the popup. On Awake it swaps in the bitmap font named m_FontName from
 * CrossPromoPopup's font list, and PopupInstance later sets its text by LocalisationID.
 */
using UnityEngine;

namespace DalraLor
{
    [RequireComponent(typeof(UILabel))]
    public class LabelMeta : MonoBehaviour
    {
        [SerializeField]
        private string m_FontName;

        [SerializeField]
        private string m_LocalisationID;

        public string LocalisationID  { get { return m_LocalisationID; } }

        private void Awake()
        {
            if (!string.IsNullOrEmpty(m_FontName) && CrossPromoPopup.Instance != null)
            {
                // GetFont returns null when no font matches, and that null is assigned.
                GetComponent<UILabel>().bitmapFont = CrossPromoPopup.Instance.GetFont(m_FontName);
            }
        }

        public void SetLabel(string lText)
        {
            GetComponent<UILabel>().text = lText;
        }
    }
}
