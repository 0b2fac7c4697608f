// Stand-in for Unity's UnityEngine.MonoBehaviour: coroutines (headless engine, see DESIGN.md).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.m_inScene || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        /// <summary>
        /// Both overloads stop a matching routine whatever behaviour runs it; Unity stops only the
        /// ones this behaviour runs.
        /// </summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.m_done = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.Stop(c => c.m_routine == routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.Stop(c => c.m_owner == this);
        }
    }
}
