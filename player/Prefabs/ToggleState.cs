// Stands in for a Toggle's checkmark art: its Text reads "on" or "off" with the toggle.
using UnityEngine;
using UnityEngine.UI;

public class ToggleState : MonoBehaviour
{
    void Update()
    {
        GetComponent<Text>().text = GetComponent<Toggle>().isOn ? "on" : "off";
    }
}
