/*
 * A fail dialog with confirm and cancel buttons, whose title and body are supplied by the caller
 * through SetText. Enable and disable simply defer to the base popup.
 */
using UnityEngine;
using UnityEngine.UI;
// (SWRD-407)
namespace QuameVio.Emoji
{
    public class GenericFailPopup : QuameVio.BubbleShooter.ConfirmCancelPopup 
    {
        #region INSPECTOR        
        [SerializeField] private Text m_titleText;
        [SerializeField] private Text m_bodyText;
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Both labels are replaced on every call, so no text from an earlier use lingers.
        /// </summary>
        public void SetText(string titleText, string bodyText)
        {
            m_titleText.text = titleText;
            m_bodyText.text = bodyText;
        }
        #endregion

        #region CALLBACKS
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        // NEW EXIT STATEMENT TO PREVENT 'OBJECT NOT DETECTED' ERRORS
        protected override void OnDisable()
        {
            base.OnDisable();
        }
        // END EXIT STATEMENT...
        #endregion
    }
}
