using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// An integer counter edited by plus/minus buttons or typed text. ValueChanged fires only when
    /// the number actually changes.
    /// </summary>
    public class BubbleCounter : MonoBehaviour
    {
        #region Public Variables
        public InputField valueInputField;
        public Button plusButton;
        public Button minusButton;
        #endregion Public Variables

        #region Public Events
        public event Action<int> ValueChanged;
        #endregion Public Events

        #region Public Properties
        /// <summary>
        /// The number currently shown
        /// </summary>
        [SerializeField]
        private int m_value;
        #endregion Public Properties

        #region Public Properties 
        /// <summary>
        /// A property of value to trigger events and update the field
        /// </summary>
        /// <value>The value.</value>
        public int value
        {
            get { return m_value; }
            // The field text is rewritten even when the value is unchanged, so reassigning the
            // current value restores text that did not parse.
            set
            {
                int originalValue = m_value;
                m_value = value;
                // The event sees the new value, e.g. going from 3 to 4 raises ValueChanged(4).
                // Setting 4 again raises nothing.
                if (originalValue != m_value)
                {
                    if (ValueChanged != null)
                    {
                        ValueChanged(m_value);
                    }
                }
                valueInputField.text = m_value.ToString();
            }
        }
        #endregion Public Properties
        
        #region Methods
        /// <summary>
        /// Part of Unity's lifecycle; initializes text
        /// </summary>
        private void Awake()
        {
            // Shows the serialized value without raising ValueChanged.
            valueInputField.text = m_value.ToString();
        }

        /// <summary>
        /// Part of Unity's lifecycle; activates delegates
        /// </summary>
        private void OnEnable()
        {
            // Paired with OnDisable, so re-enabling never adds a listener twice.
            plusButton.onClick.AddListener(OnPlusButtonClicked);
            minusButton.onClick.AddListener(OnMinusButtonClicked);
            valueInputField.onEndEdit.AddListener(OnCountInputEditEnded);
        }

        /// <summary>
        /// Part of Unity's lifecycle; deactivates delegates
        /// </summary>
        private void OnDisable()
        {
            // Unity's bool check skips references that are missing or already destroyed during
            // teardown.
            if (plusButton)
            {
                plusButton.onClick.RemoveListener(OnPlusButtonClicked);
            }
            if (minusButton)
            {
                minusButton.onClick.RemoveListener(OnMinusButtonClicked);
            }
            if (valueInputField)
            {
                valueInputField.onEndEdit.RemoveListener(OnCountInputEditEnded);
            }
        }

        /// <summary>
        /// A method that is linked to the plus button click event
        /// or it can be simulated
        /// Informs this code to update accordingly
        /// </summary>
        private void OnPlusButtonClicked()
        {
            // There is no bound. Past int.MaxValue it wraps to int.MinValue in C#'s default
            // unchecked arithmetic.
            value++;
        }

        /// <summary>
        /// A method that is linked to the minus button click event
        /// or it can be simulated
        /// Informs this code to update accordingly
        /// </summary>
        private void OnMinusButtonClicked()
        {
            // There is no lower bound, so the value can go negative.
            value--;
        }

        /// <summary>
        /// A method that is linked to the input field on end edit event
        /// or it can be simulated
        /// Informs this code to update accordingly
        /// </summary>
        /// <param name="text">what value the input box was left at</param>
        private void OnCountInputEditEnded(string text)
        {
            int number;
            // Whole numbers only, e.g. "12" parses, while "1.5" or "" does not.
            if (Int32.TryParse(text, out number))
            {
                value = number;
            }
            else
            {
                value = m_value; // Revert to the current value, as the text is not a valid number
            }
        }
        #endregion Methods
    }
}
