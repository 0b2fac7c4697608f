// Stands in for a Button onClick entry set in the Inspector (a persistent call): calls target's method (with a fixed int if it takes one).
using UnityEngine;
using UnityEngine.UI;

public class ClickCall : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
    public int argument;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => target.GetType().GetMethod(method)
            .Invoke(target, target.GetType().GetMethod(method).GetParameters().Length == 0 ? null : new object[] { argument }));
    }
}
