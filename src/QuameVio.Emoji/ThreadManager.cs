/*
 * Hands work from any thread to Unity's main thread. RunOnUnityThread queues an action under a
 * lock, and one ThreadManager drains that queue in Update; it lives on a GameObject that is
 * created before the first scene loads and kept across scenes. Actions run in the order they were
 * queued. Each is dequeued inside the lock but run outside it, so work that an action queues runs
 * in the same frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Threads
{
    public class ThreadManager : MonoBehaviour
    {
        private static readonly Queue<Action> s_actions = new Queue<Action>();
        private static ThreadManager s_instance;

        public static void RunOnUnityThread(Action action)
        {
            lock (s_actions)
            {
                s_actions.Enqueue(action);
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void CreateInstance()
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("ThreadManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<ThreadManager>();
            }
        }

        private void Update()
        {
            while (true)
            {
                Action action;
                lock (s_actions)
                {
                    if (s_actions.Count == 0)
                    {
                        return;
                    }
                    action = s_actions.Dequeue();
                }
                action();
            }
        }
    }
}
