/*
 * Row for one friend in the send-lives list. UpdatePlayerInfo stores the friend's Facebook id,
 * shows the name and asks FbService for the profile picture. Every change of the row's toggle
 * raises ToggleEvent with the new state and that stored id. ActivateItem and DisableItem let a
 * parent set the toggle from code while still notifying listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Social
{
    public class SendLivesItem : MonoBehaviour
    {
        [SerializeField]
        Text m_playerName;

        [SerializeField]
        Image m_playerProfilePic;

        [SerializeField]
        Toggle m_toggleItem;

        string m_facebookId;

        // <bool, string> = isActive(bool), FB id(string)
        public event Action<bool, string> ToggleEvent;
        
        void OnEnable()
        {
            if(m_toggleItem == null)
            {
                LogIt.Error(this, "null m_toggleItem. Please assign in the inspector.");
                return;
            }

            // The listener is attached while enabled and detached in OnDisable; with no toggle
            // assigned, the row only logs an error and raises no events.
            m_toggleItem.onValueChanged.AddListener(HandleToggleClicked);
        }

        void OnDisable()
        {
            if (m_toggleItem != null)
            {
                m_toggleItem.onValueChanged.RemoveListener(HandleToggleClicked);
            }
        }

        public void UpdatePlayerInfo(string fbId, string playerName)
        {
            m_facebookId = fbId;
            m_playerName.text = playerName;

            FbService.instance.GetProfilePicture(m_facebookId, HandleGetPictureCallback);
        }

        public void HandleToggleClicked(bool value)
        {
            if(ToggleEvent != null)
            {
                ToggleEvent(value, m_facebookId);
            }
        }

        void HandleGetPictureCallback(string facebookID, Texture2D image)
        {
            if (image != null)
            {
                if (m_playerProfilePic != null)
                {
                    image.filterMode = FilterMode.Trilinear;
                    // The sprite covers the whole texture and has a centered pivot.
                    m_playerProfilePic.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
                }
            }
        }

        public void ActivateItem()
        {
            m_toggleItem.isOn = true;
            // Setting isOn raises the change event only when the value actually changes. The
            // explicit call makes sure listeners hear true even if the toggle was already on; if
            // it was off, they hear it twice.
            m_toggleItem.onValueChanged.Invoke(true);
        }

        public void DisableItem()
        {
            m_toggleItem.isOn = false;
            m_toggleItem.onValueChanged.Invoke(false);
        }
    }
}
