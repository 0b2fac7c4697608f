// The bubbles of a round: the BubbleDatabase and its bubble prefabs, with their art, pop effects and score texts.
using System;
using System.Collections.Generic;
using System.Linq;
using QuameVio.Basics;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using static ShooterPrefabs;

public static class BubblePrefabs
{
    public const int BubbleLayer = 8;

    private static readonly BubbleColorMask[] Colors =
        { BubbleColorMask.blue, BubbleColorMask.red, BubbleColorMask.green, BubbleColorMask.yellow, BubbleColorMask.pink, BubbleColorMask.purple };

    // Type 1 is the coloured bubble of the board and the queue, 2 the stand-in that the board loads first, 5 the anchor cloud;
    // the special bubbles are SpecialBubblePrefabs'.
    public static BubbleDatabase Database()
    {
        Dictionary<BubbleColorMask, GameObject> arts = Colors.ToDictionary(c => c, c => Art(c + "Art"));
        var pops = Colors.Select(c => new ColorGameObjectPair { color = c, gameObject = PopEffect(c + "Pop") }).ToArray();
        arts[BubbleColorMask.none] = Art("CloudArt");
        var art = arts.Select(a => new ColorGameObjectPlacement { color = a.Key, gameObject = a.Value }).ToArray();
        var db = ScriptableObject.CreateInstance<BubbleDatabase>();
        var prefabs = new Dictionary<int, GameObject>
        {
            { 1, Colored<PacColoredBubble>("PacColoredBubble", art, pops, "m_colorBasedPopEffects", pops, "m_geneSuperPopEffect", pops[0].gameObject) },
            { 2, Engine.Prefab(() => Build.Make<PlaceHolderBubble>(Bubble("PlaceHolderBubble")).gameObject) },
            { 5, Colored<ColoredBubble>("AnchorCloud", art, pops, "m_isAnchor", true) },
        };
        SpecialBubblePrefabs.Add(prefabs, art, pops);
        Build.Set(db, "m_bubblePrefabs", prefabs);
        return db;
    }

    // A coloured bubble: its art by colour goes under its ArtPlacement, which also holds the random-colour label.
    private static GameObject Colored<T>(string name, ColorGameObjectPlacement[] art, ColorGameObjectPair[] pops, params object[] fields) where T : ColoredBubble
    {
        return Engine.Prefab(() =>
        {
            GameObject go = Bubble(name);
            GameObject placement = Build.Object("ArtPlacement", go.transform, typeof(TextMesh));
            return SoundPrefabs.Add(Build.Make<T>(go, fields.Concat(new object[] { "artPrefabPairs", art, "artPlacement", placement.transform, "randomBubbleText", placement.GetComponent<TextMesh>(),
                "randomBubbleArtPrefab", art.First(a => a.color == BubbleColorMask.none).gameObject, "popEffectPrefab", pops[0].gameObject }).ToArray()).gameObject);
        });
    }

    // A bubble on the bubble layer, with the circle collider that aiming and landing find.
    public static GameObject Bubble(string name)
    {
        var go = new GameObject(name) { layer = BubbleLayer };
        go.AddComponent<CircleCollider2D>().radius = 0.5f;
        return go;
    }

    // A pooled particle effect that plays for a second when spawned; one that is left alone goes back to the pool by itself.
    public static GameObject PopEffect(string name, bool poolItself = false)
    {
        return Engine.Prefab(() => Build.Make<ParticleEffectPoolable>(Build.Object(name, null, typeof(ParticleSystem)), "autoDestroy", poolItself, "poolOnDestroy", poolItself).gameObject);
    }

    // The score that rises where points were earned.
    public static GameObject ScoreText(string name)
    {
        return Engine.Prefab(() => Build.Make<ScoreTextEffect>(new GameObject(name)).gameObject);
    }

    public static GameObject Art(string name, params Type[] more)
    {
        return Poolable<BubbleArtPoolable>(name, more.Prepend(typeof(SpriteRenderer)).ToArray());
    }

    public static GameObject Poolable<T>(string name, params Type[] more) where T : Component
    {
        return Engine.Prefab(() => Build.Object(name, null, more.Prepend(typeof(T)).ToArray()));
    }
}
