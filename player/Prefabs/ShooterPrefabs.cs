// The round's prefabs: ActualGame with its FoodBubbleShooter, whose Board and PacBubbleLauncher (queue, fireworks, aim line) it instantiates.
using System;
using System.Collections.Generic;
using System.Reflection;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using static BubblePrefabs;

public static class ShooterPrefabs
{
    // Layers the launcher's casts know: 11 walls (it bounces), 12 the board's ceiling (it stops); 9 the queue, 10 dropping bubbles.
    public const int QueueLayer = 9, DropLayer = 10, WallLayer = 11, CeilingLayer = 12;

    // The board is 11 cells of radius 0.5 wide, centred on x = 0; its top row starts under the top of the screen.
    private const float BoardLeft = -5.5f, BoardTop = 8.8f, LauncherY = -7f;

    // A level (ActualGame, or the level editor's TestGame) that plays with this shooter and HUD.
    public static T Game<T>(FoodBubbleShooter shooter, BaseGameplayHUD hud) where T : Game
    {
        return Engine.Prefab(() => Build.Make<T>(new GameObject(typeof(T).Name), "bubbleShooterPrefab", shooter, "hudPrefab", hud));
    }

    // type: the shooter class (a mode's, FoodBubbleShooter by default); boardType: the board class.
    public static FoodBubbleShooter FoodShooter(BubbleDatabase database, Type type = null, Type boardType = null)
    {
        Board board = Board(boardType);
        PacBubbleLauncher launcher = Launcher(database);
        var scoreTexts = new List<GameObject> { ScoreText("ScoreText"), ScoreText("FrenzyScoreText") };
        return Engine.Prefab(() =>
        {
            var go = new GameObject((type ?? typeof(FoodBubbleShooter)).Name);
            go.AddComponent(type ?? typeof(FoodBubbleShooter));
            SoundPrefabs.Add(go);
            return Build.Make<FoodBubbleShooter>(go, "bubbleDatabase", database, "boardPrefab", board, "bubbleLauncherPrefab", launcher,
                "scoreTextEffectPrefabs", scoreTexts, "introScroll", go.AddComponent<BubbleShooterScrollIntroAnimation>(),
                "m_emojiHiFiveCharacterPrefab", Character("HiFive"), "m_emojiGeneCharacterPrefab", Character("Gene"),
                "m_emojiJailBreakCharacterPrefab", Character("JailBreak"), "m_BubbleChargeRed", Charge("ChargeRed"),
                "m_BubbleChargeBlue", Charge("ChargeBlue"), "m_BubbleChargeYellow", Charge("ChargeYellow"));
        });
    }

    // The board with its scrolling bubble container, the ceiling that stops shots and the side walls they bounce off.
    public static Board Board(Type type = null)
    {
        return Engine.Prefab(() =>
        {
            var go = new GameObject("Board");
            go.transform.position = new Vector3(BoardLeft, BoardTop, 0f);
            Transform container = Child("BubbleContainer", go.transform, Vector3.zero);
            Transform ceiling = Child("Ceiling", container, new Vector3(5.5f, 0f, 0f));
            Box(ceiling.gameObject, CeilingLayer, new Vector2(11f, 1f), new Vector2(0f, 1f));
            Box(Child("LeftWall", go.transform, new Vector3(-0.5f, -BoardTop, 0f)).gameObject, WallLayer, new Vector2(1f, 40f), Vector2.zero);
            Box(Child("RightWall", go.transform, new Vector3(11.5f, -BoardTop, 0f)).gameObject, WallLayer, new Vector2(1f, 40f), Vector2.zero);
            go.AddComponent(type ?? typeof(Board));
            Board board = Build.Make<Board>(go, "bubbleContainer", container, "ceiling", ceiling);
            Build.Make<BoardOnScreenDetector>(go, "board", board);
            return board;
        });
    }

    // The launcher: its queue (slots, and a box to tap for a swap, where a tap does not shoot), fireworks, aim line,
    // and the pachinko under it where dropped bubbles end (ModePrefabs).
    private static PacBubbleLauncher Launcher(BubbleDatabase database)
    {
        GameObject dot = Poolable<AimLineCircle>("AimLineCircle", typeof(SpriteRenderer));
        GameObject fallOff = PopEffect("FallOffEffect", true);
        GameObject empty = Art("EmptySpot"), filled = Art("FilledSpot");
        HiFiveSuperAimLine superAim = Engine.Prefab(() => Build.Make<HiFiveSuperAimLine>(new GameObject("HiFiveSuperAimLine"), "m_emptySpot", empty, "m_filledSpot", filled));
        GeneSuperAimLine geneAim = Engine.Prefab(() => Build.Make<GeneSuperAimLine>(new GameObject("GeneSuperAimLine"), "m_emptySpot", empty, "m_filledSpot", filled));
        JailBreakSuperAimLine jailAim = Engine.Prefab(() => Build.Make<JailBreakSuperAimLine>(new GameObject("JailBreakSuperAimLine"), "m_emptySpot", empty, "m_filledSpot", filled));
        return Engine.Prefab(() =>
        {
            var go = new GameObject("BubbleLauncher") { layer = QueueLayer };
            go.transform.position = new Vector3(0f, LauncherY, 0f);
            // The bubble to shoot sits on the launcher, the next three to its right, a little lower.
            var slots = new Transform[4];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = Child("Slot" + i, go.transform, new Vector3(i == 0 ? 0f : 0.6f + i, i == 0 ? 0f : -0.5f, 0f));
            }
            BoxCollider2D swapArea = Box(go, QueueLayer, new Vector2(4.6f, 1.6f), new Vector2(1.6f, -0.3f));
            Build.Make<BubbleQueue>(go, "bubbleDatabase", database, "m_bubbleSlots", slots);
            Build.Make<PacBubbleFireworkLauncher>(go);
            GameObject aim = Child("AimLine", go.transform, Vector3.zero).gameObject;
            NormalAimLine dots = Build.Make<NormalAimLine>(aim, "circlePrefab", dot);
            AimLine aimLine = Build.Make<AimLine>(aim, "normalAimLine", dots, "m_colorPairsArray", AimColors());
            Build.Make<BubbleWinAnimationConnection>(go);
            var triggers = new AnimatorOneShotAnimation[3];
            for (int i = 0; i < triggers.Length; i++)
            {
                triggers[i] = Build.Make<AnimatorOneShotAnimation>(Child(new[] { "Intro", "Swap", "NewBubble" }[i] + "Animation", go.transform, Vector3.zero).gameObject);
            }
            Build.Make<SwapAnimation>(go, "swap", triggers[1]);
            SoundPrefabs.Add(go);
            return Build.Make<PacBubbleLauncher>(go, "aimLine", aimLine, "m_extraTapDeadZone", swapArea, "m_oneShotAnimationTriggers", triggers, "m_hiFiveAimLine", superAim, "m_geneAimLine", geneAim, "m_jailBreakAimLine", jailAim,
                "pachinkoZones", ModePrefabs.Pachinko(go, fallOff));
        });
    }

    private static ColorUnityColorPair[] AimColors()
    {
        var colors = new[] { BubbleColorMask.none, BubbleColorMask.blue, BubbleColorMask.red, BubbleColorMask.green, BubbleColorMask.yellow, BubbleColorMask.pink, BubbleColorMask.purple };
        return Array.ConvertAll(colors, c => new ColorUnityColorPair { m_colorMask = c, m_unityColor = Color.white });
    }

    // The playable emoji, whose reactions are triggers on its Animator.
    private static GameObject Character(string name)
    {
        return Engine.Prefab(() => Build.Object(name, null, typeof(EmojiCharacterSpineAnimController), typeof(Animator)));
    }

    // The glow that flies from a popped bubble to the super meter.
    private static GameObject Charge(string name)
    {
        return Poolable<BubbleArtPoolable>(name, typeof(FlyToThenEffect), typeof(SpriteRenderer));
    }

    private static Transform Child(string name, Transform parent, Vector3 localPosition)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go.transform;
    }

    private static BoxCollider2D Box(GameObject go, int layer, Vector2 size, Vector2 offset, bool trigger = false)
    {
        go.layer = layer;
        var box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        box.offset = offset;
        box.isTrigger = trigger || layer == QueueLayer;
        return box;
    }
}
