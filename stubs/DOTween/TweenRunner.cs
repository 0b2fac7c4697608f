// Stand-in for DOTween's hidden DOTweenComponent: runs the live tweens each frame (see DESIGN.md).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal class TweenRunner : MonoBehaviour
    {
        static TweenRunner s_instance;
        static readonly List<Tweener> s_tweens = new List<Tweener>();

        internal static void Add(Tweener tween)
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                s_instance = go.AddComponent<TweenRunner>();
            }
            s_tweens.Add(tween);
        }

        void Update()
        {
            foreach (Tweener tween in s_tweens.ToArray())
            {
                // Uses scaled Time.deltaTime only; DOTween's SetUpdate also allows late, fixed or
                // unscaled updates.
                if (tween.Step(Time.deltaTime))
                {
                    s_tweens.Remove(tween);
                }
            }
        }
    }
}
