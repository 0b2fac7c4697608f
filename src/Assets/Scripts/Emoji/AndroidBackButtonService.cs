/*
 * Raises AndroidBackButtonPressedEvent on each frame Escape goes down, which is how Unity reports
 * the Android back button.
 */
using System;
using UnityEngine;

namespace QuameVio.ServerService
{
    public class AndroidBackButtonService : MonoBehaviour, IService
    {
        public event Action AndroidBackButtonPressedEvent;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && AndroidBackButtonPressedEvent != null)
            {
                AndroidBackButtonPressedEvent();
            }
        }
    }
}
