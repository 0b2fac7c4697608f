// Stand-in for PlayMaker's PlayMakerFSM component (FSM host, see DESIGN.md).
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    Fsm m_fsm;

    public Fsm Fsm
    {
        get { return m_fsm ?? (m_fsm = new Fsm(this)); }
    }

    public string ActiveStateName
    {
        get { return Fsm.ActiveStateName; }
    }

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }

    void Start()
    {
        Fsm.Start();
    }

    void Update()
    {
        if (Fsm.ActiveState == null)
        {
            Fsm.Start();
        }
        Fsm.Update();
    }

    void LateUpdate()
    {
        Fsm.LateUpdate();
    }
}
