/*
 * Edits the weights and draw method of a shared ColorRandomizer through six input fields and a
 * button, and paints bubbles that use that randomizer. Init wires both directions: field edits are
 * parsed into randomizer weights, and the randomizer's change events write values back into the
 * fields, so the UI and the randomizer stay in step whichever side changes. The same randomizer
 * goes to the two complement paintables, whose visibility follows the draw method. Clicking a
 * board cell makes its bubbles randomizable with this randomizer, reusing plain colored bubbles
 * and layers and replacing anything else.
 */
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// A bubble paintable to draw a randomly colored bubble
    /// </summary>
    public class RandomBubblePaintable : BubblePaintable
    {
        #region Public Variables
        public InputField blueInputField;
        public InputField redInputField;
        public InputField greenInputField;
        public InputField yellowInputField;
        public InputField purpleInputField;
        public InputField tealInputField;
        public Button randomMethodButton;
        public Text randomMethodButtonText;
        /// <summary>
        /// Both complement paintables receive the same randomizer in Init and are shown or hidden
        /// together, based on the draw method, in Init, OnRandomMethodChanged and
        /// OnRandomMethodClicked.
        /// </summary>
        public RandomComplementBubblePaintable randomComplementOnce;
        public RandomComplementBubblePaintable randomComplementEach;
        #endregion Public Variables

        #region Private Variables
        /// <summary>
        /// Set only by Init; every bubble painted here receives this same instance, so later weight
        /// edits reach all of them.
        /// </summary>
        private ColorRandomizer colorRandomizer;
        #endregion Private Variables

        #region Methods
        /// <summary>
        /// Must be called before any click or field edit, since the handlers and OnClick read
        /// colorRandomizer without a null check.
        /// </summary>
        public void Init(ColorRandomizer colorRandomizer)
        {
            this.colorRandomizer = colorRandomizer;
            // Runs after the field is assigned because UpdateText reads every weight from it, so
            // the fields show current values before any event fires.
            UpdateText();

            this.colorRandomizer.RandomMethodChangedEvent += OnRandomMethodChanged;
            this.colorRandomizer.BlueRandomWeightChangedEvent += OnBlueRandomWeightChanged;
            this.colorRandomizer.RedRandomWeightChangedEvent += OnRedRandomWeightChanged;
            this.colorRandomizer.GreenRandomWeightChangedEvent += OnGreenRandomWeightChanged;
            this.colorRandomizer.YellowRandomWeightChangedEvent += OnYellowRandomWeightChanged;
            this.colorRandomizer.PurpleRandomWeightChangedEvent += OnPurpleRandomWeightChanged;
            this.colorRandomizer.TealRandomWeightChangedEvent += OnTealRandomWeightChanged;

            blueInputField.onEndEdit.AddListener(OnBlueEndEdit);
            redInputField.onEndEdit.AddListener(OnRedEndEdit);
            greenInputField.onEndEdit.AddListener(OnGreenEndEdit);
            yellowInputField.onEndEdit.AddListener(OnYellowEndEdit);
            purpleInputField.onEndEdit.AddListener(OnPurpleEndEdit);
            tealInputField.onEndEdit.AddListener(OnTealEndEdit);

            randomMethodButton.onClick.AddListener(OnRandomMethodClicked);

            randomComplementOnce.Init(colorRandomizer);
            randomComplementEach.Init(colorRandomizer);

            randomComplementOnce.gameObject.SetActive(this.colorRandomizer.randomMethod == RandomMethod.once);
            randomComplementEach.gameObject.SetActive(this.colorRandomizer.randomMethod == RandomMethod.once);
        }

        /// <summary>
        /// The null check covers a paintable destroyed before Init ran; removing a UnityEvent
        /// listener that was never added leaves the event unchanged, so the UI removals need no
        /// check.
        /// </summary>
        void OnDestroy()
        {
            if (colorRandomizer != null)
            {
                colorRandomizer.RandomMethodChangedEvent -= OnRandomMethodChanged;
                colorRandomizer.BlueRandomWeightChangedEvent -= OnBlueRandomWeightChanged;
                colorRandomizer.RedRandomWeightChangedEvent -= OnRedRandomWeightChanged;
                colorRandomizer.GreenRandomWeightChangedEvent -= OnGreenRandomWeightChanged;
                colorRandomizer.YellowRandomWeightChangedEvent -= OnYellowRandomWeightChanged;
                colorRandomizer.PurpleRandomWeightChangedEvent -= OnPurpleRandomWeightChanged;
                colorRandomizer.TealRandomWeightChangedEvent -= OnTealRandomWeightChanged;
            }
			
			blueInputField.onEndEdit.RemoveListener(OnBlueEndEdit);
            redInputField.onEndEdit.RemoveListener(OnRedEndEdit);
            greenInputField.onEndEdit.RemoveListener(OnGreenEndEdit);
            yellowInputField.onEndEdit.RemoveListener(OnYellowEndEdit);
            purpleInputField.onEndEdit.RemoveListener(OnPurpleEndEdit);
            tealInputField.onEndEdit.RemoveListener(OnTealEndEdit);

            randomMethodButton.onClick.RemoveListener(OnRandomMethodClicked);
        }

        private void OnRandomMethodChanged(RandomMethod randomMethod)
        {
            // Uses the randomizer's current method rather than the argument; the name is
            // upper-cased, so once shows as ONCE.
            randomMethodButtonText.text = colorRandomizer.randomMethod.ToString().ToUpper();

            randomComplementOnce.gameObject.SetActive(colorRandomizer.randomMethod == RandomMethod.once);
            randomComplementEach.gameObject.SetActive(colorRandomizer.randomMethod == RandomMethod.once);
        }

        void OnBlueRandomWeightChanged(float value)
        {
            // Float concatenation formats with the current culture, the same culture TryParse
            // reads with, so a value such as 0.25 round-trips through the field.
            blueInputField.text = value + "";

        }

        void OnRedRandomWeightChanged(float value)
        {
            redInputField.text = value + "";

        }

        void OnGreenRandomWeightChanged(float value)
        {
            greenInputField.text = value + "";

        }

        void OnYellowRandomWeightChanged(float value)
        {

            yellowInputField.text = value + "";

        }

        void OnPurpleRandomWeightChanged(float value)
        {
            purpleInputField.text = value + "";

        }

        void OnTealRandomWeightChanged(float value)
        {

            tealInputField.text = value + "";

        }

        void OnBlueEndEdit(string text)
        {
            float value;
            // Parsing uses the current culture, so under a comma-decimal culture "0,5" parses to
            // 0.5.
            if (System.Single.TryParse(text, out value))
            {
                colorRandomizer.blueRandomWeight = value;
            }
            else
            {
                // Unparsable text assigns the weight to itself, leaving the value unchanged; the
                // field text only returns to that value if the randomizer raises its change event
                // for this assignment.
                colorRandomizer.blueRandomWeight = colorRandomizer.blueRandomWeight;
            }
        }

        void OnRedEndEdit(string text)
        {
            float value;
            if (System.Single.TryParse(text, out value))
            {
                colorRandomizer.redRandomWeight = value;
            }
            else
            {
                colorRandomizer.redRandomWeight = colorRandomizer.redRandomWeight;
            }
        }

        void OnGreenEndEdit(string text)
        {
            float value;
            if (System.Single.TryParse(text, out value))
            {
                colorRandomizer.greenRandomWeight = value;
            }
            else
            {
                colorRandomizer.greenRandomWeight = colorRandomizer.greenRandomWeight;
            }
        }

        void OnYellowEndEdit(string text)
        {
            float value;
            if (System.Single.TryParse(text, out value))
            {
                colorRandomizer.yellowRandomWeight = value;
            }
            else
            {
                colorRandomizer.yellowRandomWeight = colorRandomizer.yellowRandomWeight;
            }

        }

        void OnPurpleEndEdit(string text)
        {
            float value;
            if (System.Single.TryParse(text, out value))
            {
                // The purple field stores into pinkRandomWeight and the teal field into
                // purpleRandomWeight; UpdateText reads the same pairs, so each field round-trips
                // its own weight.
                colorRandomizer.pinkRandomWeight = value;
            }
            else
            {
                colorRandomizer.pinkRandomWeight = colorRandomizer.pinkRandomWeight;
            }
        }

        void OnTealEndEdit(string text)
        {
            float value;
            if (System.Single.TryParse(text, out value))
            {
                colorRandomizer.purpleRandomWeight = value;
            }
            else
            {
                colorRandomizer.purpleRandomWeight = colorRandomizer.purpleRandomWeight;
            }
        }

        void OnRandomMethodClicked()
        {
            // Two-way toggle: once becomes each, and each or any other value becomes once.
            if (colorRandomizer.randomMethod == RandomMethod.once)
            {
                colorRandomizer.randomMethod = RandomMethod.each;
            }
            else
            {
                colorRandomizer.randomMethod = RandomMethod.once;
            }

            randomComplementOnce.gameObject.SetActive(colorRandomizer.randomMethod == RandomMethod.once);
            randomComplementEach.gameObject.SetActive(colorRandomizer.randomMethod == RandomMethod.once);
        }

        /// <summary>
        /// Pushes all six weights and the method label from the randomizer into the UI without
        /// going through the end-edit handlers.
        /// </summary>
        public void UpdateText()
        {
            blueInputField.text = colorRandomizer.blueRandomWeight + "";
            redInputField.text = colorRandomizer.redRandomWeight + "";
            greenInputField.text = colorRandomizer.greenRandomWeight + "";
            yellowInputField.text = colorRandomizer.yellowRandomWeight + "";
            purpleInputField.text = colorRandomizer.pinkRandomWeight + "";
            tealInputField.text = colorRandomizer.purpleRandomWeight + "";
            randomMethodButtonText.text = colorRandomizer.randomMethod.ToString().ToUpper();
        }

        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            var cells = levelEditor.board.GetCells(gridPosition);
            // A missing or empty cell list gets one new bubble set at the position.
            if (cells == null || cells.Count == 0)
            {
                ColoredBubble bubble = GetBubble(levelEditor) as ColoredBubble;
                // Marks the bubble randomizable and clears complement settings, so painting over a
                // random complement bubble turns it into an ordinary random one; Normalize runs
                // last, after every random field is set.
                bubble.isRandomizable = true;
                bubble.colorRandomizer = colorRandomizer;
                bubble.randomType = colorRandomizer.randomType;
                bubble.isRandomComplement = false;
                bubble.randomComplementMethod = RandomComplementMethod.undefined;
                bubble.Normalize();
                SetCell(levelEditor.board, gridPosition, bubble);
            }
            else
            {
                foreach (var cell in cells)
                {
                    ColoredBubble bubble = cell as ColoredBubble;
                    // An exact ColoredBubble, or any layered subtype, is kept and updated in
                    // place; a non-layer subtype, or a cell that is not a ColoredBubble, is
                    // replaced by a new bubble.
                    if (bubble != null && !object.ReferenceEquals(bubble.GetType(), typeof(ColoredBubble)) && !bubble.isLayer)
                    {
                        bubble = null;
                    }
                    if (bubble == null)
                    {
                        bubble = GetBubble(levelEditor) as ColoredBubble;
                    }
                    bubble.isRandomizable = true;
                    bubble.colorRandomizer = colorRandomizer;
                    bubble.randomType = colorRandomizer.randomType;
                    bubble.isRandomComplement = false;
                    bubble.randomComplementMethod = RandomComplementMethod.undefined;
                    bubble.Normalize();
                    // Only a newly created bubble is set into the board; a reused one is already
                    // there.
                    if (!object.ReferenceEquals(cell, bubble))
                    {
                        SetCell(levelEditor.board, gridPosition, bubble);
                    }
                }
            }
        }

        public override void OnHoverEnter(LevelEditor levelEditor, GridPosition gridPosition)
        {
            base.OnHoverEnter(levelEditor, gridPosition);

        }

        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
        {

        }
        public override void OnHoverExit(LevelEditor levelEditor)
        {
            base.OnHoverExit(levelEditor);

        }
        #endregion Public Methods
    }
}
