// Stands in for a Button onClick entry set in the Inspector (a persistent call): calls target's method with a fixed int.
using UnityEngine;
using UnityEngine.UI;

public class ClickCall : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
    public int argument;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => target.GetType().GetMethod(method).Invoke(target, new object[] { argument }));
    }
}
