/*
 * On Start, sets the assigned Text to the level start time followed by " Seconds!".
 */
using UnityEngine;
using UnityEngine.UI;

public class OneShotCountdownTimeText : MonoBehaviour
{
    public Text TextToChange;

    private void Start()
    {
        TextToChange.text = string.Empty + GamePlayConsts.LEVEL_START_TIME + " Seconds!";
    }


}
