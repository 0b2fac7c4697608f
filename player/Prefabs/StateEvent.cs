// Stands in for an animation's events: entering its Animator state shows or hides a child of the animator's object
// and calls a method of a component on that object.
using System.Reflection;
using UnityEngine;

public class StateEvent : StateMachineBehaviour
{
    public string method;
    public string panel;
    public bool show;

    public static StateEvent Make(string method, string panel, bool show)
    {
        var e = CreateInstance<StateEvent>();
        e.method = method;
        e.panel = panel;
        e.show = show;
        return e;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        for (int i = 0; i < animator.transform.childCount; i++)
        {
            if (animator.transform.GetChild(i).gameObject.name == panel)
            {
                animator.transform.GetChild(i).gameObject.SetActive(show);
            }
        }
        foreach (MonoBehaviour target in animator.gameObject.GetComponentsInChildren<MonoBehaviour>(true))
        {
            MethodInfo call = method != null && target.gameObject == animator.gameObject ? target.GetType().GetMethod(method) : null;
            if (call != null)
            {
                call.Invoke(target, null);
                return;
            }
        }
    }
}
