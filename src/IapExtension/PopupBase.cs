using UnityEngine;

namespace IapExtension
{
    /// <summary>
    /// A popup shows when its GameObject is activated and hides through Hide().
    /// </summary>
    public class PopupBase : MonoBehaviour
    {
        /// <summary>
        /// Showing finishes after the activation, once the popup's children have had their Awake.
        /// </summary>
        private void OnEnable()
        {
            Invoke("FinishShowing", 0f);
        }

        private void FinishShowing()
        {
            OnPopupFinishedShowing();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            OnPopupFinishedHiding();
        }

        protected virtual void OnPopupFinishedShowing()
        {
        }

        protected virtual void OnPopupFinishedHiding()
        {
        }
    }
}
