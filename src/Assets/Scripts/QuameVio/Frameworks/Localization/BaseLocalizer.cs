/*
 * Text components with an id call RefreshText when enabled and on every LanguageChangeEvent while
 * enabled, and unsubscribe when disabled.
 */
using UnityEngine;

namespace QuameVio.Frameworks.Localization
{
    public abstract class BaseLocalizer : MonoBehaviour
    {
        public string id;

        protected virtual void OnEnable()
        {
            Localization.LanguageChangeEvent += RefreshText;
            RefreshText();
        }

        protected virtual void OnDisable()
        {
            Localization.LanguageChangeEvent -= RefreshText;
        }

        protected abstract void RefreshText();
    }
}
