// The level editor scenes' parts: the editor with the game's Board and BubbleDatabase, its grid, the brush palette
// (one brush a BasePaintable subclass, the fifteen random brushes with their weight fields), tabs, tuning tab, ink slots,
// keyboard shortcuts, and PacPopLevelEditor's settings panels (game type, segments, ghost attack, championship, boosters).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.LevelEditor;
using QuameVio.Emoji;
using QuameVio.Emoji.LevelEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class EditorPrefabs
{
    // The tuning tab's and random brushes' weight fields, in LevelEditor's order (its "purple" is pink, "teal" purple).
    private static readonly string[] Weights = { "Blue", "Green", "Red", "Yellow", "Purple", "Teal" };

    // The scene: camera, event system, the editor T (levelFolder: where it saves, under Application.dataPath), and after it
    // the keyboard shortcuts, so that the editor paints before they swap brushes in a frame. more sets T's own fields.
    public static T Scene<T>(string levelFolder, Action<T, Transform> more = null) where T : LevelEditor
    {
        // The services the supers read their level from, kept for the round that the editor test-plays.
        GameplayScene.Services();
        Camera camera = Build.Make<Camera>(new GameObject("MainCamera") { tag = "MainCamera" }, "orthographicSize", 10f);
        camera.transform.position = new Vector3(0f, 0f, -10f);
        Build.Make<EventSystem>(new GameObject("EventSystem"));
        var go = new GameObject("LevelEditor");
        T editor = go.AddComponent<T>();
        editor.levelDataDirectoryPath = levelFolder;
        BubbleDatabase db = BubblePrefabs.Database();
        editor.bubbleDatabase = db;
        // The board sits where the Gameplay scene has it: 11 cells wide around x = 0, under the top of the screen.
        Transform placement = Child("BoardPlacement", go.transform);
        placement.position = new Vector3(-5.5f, 8.8f, 0f);
        Set(editor, "boardPrefab", ShooterPrefabs.Board(), "boardPlacement", placement, "boardGridDrawerPrefab", GridDrawer());
        Transform canvas = Child("Canvas", go.transform);
        var icons = new Dictionary<string, Sprite>();
        Transform palette = Child("Palette", canvas);
        // A colour brush paints the round's coloured bubble (type 1); a plain one (PlainRedBrush...) the plain ColoredBubble (3),
        // the one that the food, spike, vanishing and moving steel brushes turn into theirs.
        foreach (BubbleColorMask color in Colors())
        {
            Brush(Child(Title(color.ToString()) + "Brush", palette), typeof(ColoredBubblePaintable), icons, "bubbleType", 1, "color", color);
            Brush(Child("Plain" + Title(color.ToString()) + "Brush", palette), typeof(ColoredBubblePaintable), icons, "bubbleType", 3, "color", color);
        }
        Brush(Child("EraserBrush", palette), typeof(RemoveBubblePaintable), icons);
        Component eraser = Brush(Child("PacEraserBrush", palette), typeof(RemoveBubblePaintablePac), icons);
        Component layerEraser = Brush(Child("LayerEraserBrush", palette), typeof(RemoveBubbleLayerPaintable), icons, "bubbleType", 1);
        GameObject bar = Engine.Prefab(() => Build.Object("RowBar", null, typeof(SpriteRenderer)));
        Brush(Child("PlusTwoRowsBrush", palette), typeof(PlusTwoBubblesPaintable), icons, "m_clickOnly", true, "previewPrefab", bar);
        Brush(Child("MinusTwoRowsBrush", palette), typeof(MinusTwoBubblesPaintable), icons, "m_clickOnly", true, "previewPrefab", bar);
        Transform obstacles = Tab(editor, "obstacles", canvas, true);
        // Brushes of a bubble class paint the database's type of that class (0, unsupported, until the database has one).
        var obstacleBrushes = new (string, Type, int)[]
        {
            ("AnchorCloudBrush", typeof(BubblePaintable), 5), ("SuperChompBrush", typeof(BubblePaintable), 46), ("BombBrush", typeof(BubblePaintable), 79),
            ("FoodBrush", typeof(FoodBubblePaintable), TypeOf(db, typeof(FoodBubble))),
            ("IngredientBrush", typeof(IngredientBubblePaintable), TypeOf(db, typeof(IngredientBubble))),
            ("SpikeBrush", typeof(RetractableSpikeBubblePaintable), TypeOf(db, typeof(RetractableSpikeBubble))),
            ("VanishingBrush", typeof(VanishingBubblePaintable), TypeOf(db, typeof(VanishingBubble))),
            ("ToggleBrush", typeof(ToggleBubblePaintable), TypeOf(db, typeof(SteelChompBubble))),
            ("SmokeBrush", typeof(SmokeBubblePaintable), TypeOf(db, typeof(SmokeBubble))),
            ("YarnBallBrush", typeof(YarnBallBubblePaintable), TypeOf(db, typeof(YarnBallBubble))),
            ("MovingSteelBrush", typeof(MovingSteelBubblePaintable), TypeOf(db, typeof(MovingSteelBubble))),
            ("PacMovingSteelBrush", typeof(PacMovingSteelBubblePaintable), TypeOf(db, typeof(MovingSteelBubble))),
            ("MultiHitWildBrush", typeof(MultiHitWildBubblePaintable), TypeOf(db, typeof(MultiHitWildcardBubble))),
            ("GlitchBrush", typeof(GlitchBubblePaintablePac), TypeOf(db, typeof(GlitchBubble))),
        };
        foreach (var (name, type, bubbleType) in obstacleBrushes)
        {
            Brush(Child(name, obstacles), type, icons, "bubbleType", bubbleType);
        }
        // The multi-hit bubble it paints takes three hits (it has art for three lives).
        Build.Find<MultiHitWildBubblePaintable>(obstacles.gameObject).liveStates = 3;
        // Every other special bubble of the database gets a plain brush named after its prefab (RocketBubbleBrush...).
        foreach (var (id, prefab) in Prefabs(db).Where(p => p.Key > 5 && !obstacleBrushes.Any(b => b.Item3 == p.Key)))
        {
            Brush(Child(prefab.name + "Brush", obstacles), typeof(BubblePaintable), icons, "bubbleType", id);
        }
        // The random brushes R1-R15 are siblings (LevelEditor pairs them with the level's randomizers in order); each holds
        // its weight fields, its once/each button and its two complement brushes.
        Transform randoms = Child("RandomBrushes", Tab(editor, "randoms", canvas, false));
        for (int i = 1; i <= 15; i++)
        {
            string r = "R" + i;
            Transform brush = Child(r, randoms);
            var fields = new List<object> { "bubbleType", 1 };
            foreach (string weight in Weights)
            {
                fields.AddRange(new object[] { weight.ToLower() + "InputField", Ui<InputField>(r + weight, brush) });
            }
            Button method = Ui<Button>(r + "Method", brush);
            fields.AddRange(new object[] { "randomMethodButton", method, "randomMethodButtonText", Ui<Text>(r + "MethodText", method.transform),
                "randomComplementOnce", Brush(Child(r + "Once", brush), typeof(RandomComplementBubblePaintable), icons, "bubbleType", 1, "randomComplementMethod", RandomComplementMethod.notOnce),
                "randomComplementEach", Brush(Child(r + "Each", brush), typeof(RandomComplementBubblePaintable), icons, "bubbleType", 1, "randomComplementMethod", RandomComplementMethod.each) });
            Brush(brush, typeof(RandomBubblePaintable), icons, fields.ToArray());
        }
        Tuning(editor, Tab(editor, "tuning", canvas, false));
        GameObject ink = Child("InkSlots", canvas).gameObject;
        editor.inkSlots = Build.Make<InkSlots>(ink, "levelEditor", editor, "slot1Image", Ui<Image>("Slot1", ink.transform), "slot2Image", Ui<Image>("Slot2", ink.transform));
        editor.iconDatabase = ScriptableObject.CreateInstance<LevelEditorIconDatabase>();
        Set(editor.iconDatabase, "m_icons", icons);
        more?.Invoke(editor, canvas);
        Build.Fill(editor);
        Build.Make<LevelEditorKeyboardShortcuts>(new GameObject("KeyboardShortcuts"), "levelEditor", editor,
            "m_removeBubblePaintable", eraser, "m_removeBubbleLayerPaintable", layerEraser);
        return editor;
    }

    // The tuning tab: colour weights, star scores, shot count (BubbleCounter) and the three starting bubbles.
    private static void Tuning(LevelEditor editor, Transform tuning)
    {
        foreach (string weight in Weights)
        {
            InputField field = Ui<InputField>(weight + "Weight", tuning);
            field.text = "1";
            Set(editor, weight.ToLower() + "WeightInputField", field);
        }
        for (int i = 1; i <= 3; i++)
        {
            Set(editor, "starScore" + i + "InputField", Ui<InputField>("StarScore" + i, tuning));
            // A starting bubble shows the icon of its colour (none: "RANDOM"); a click moves to the next colour.
            Transform button = Child("StartingBubble" + i, tuning);
            var icons = Enum.GetValues(typeof(BubbleColorMask)).Cast<BubbleColorMask>().ToDictionary(c => c, c => Child(c + "Icon", button).gameObject);
            foreach (GameObject icon in icons.Values)
            {
                icon.SetActive(false);
            }
            Set(editor, "startingBubble" + i + "Button", Build.Make<StartingBubbleButton>(button.gameObject, "icons", icons, "colorName", Ui<Text>("StartingBubble" + i + "Color", button)));
        }
        Transform counter = Child("BubbleCounter", tuning);
        editor.bubbleCounterUI = Build.Make<BubbleCounter>(counter.gameObject, "valueInputField", Ui<InputField>("ShotCount", counter),
            "plusButton", Ui<Button>("ShotPlus", counter), "minusButton", Ui<Button>("ShotMinus", counter));
    }

    // PacPopLevelEditor's own panels: game and super type, segments, super chomp ratio, fruit and baby markers, the ghost
    // attack panel (buttons that cycle each boss setting), the championship panel (ten ghost release rows) and boosters.
    public static void PacPop(PacPopLevelEditor editor, Transform canvas)
    {
        Transform settings = Child("PacPopSettings", canvas);
        GameObject line = Engine.Prefab(() => Build.Object("Line", null, typeof(SpriteRenderer)));
        Set(editor, "m_gameTypeDropDown", Drop("GameType", settings, Names(typeof(GameType))),
            "m_superTypeDropDown", Drop("SuperType", settings, Names(typeof(SuperType))),
            "m_segmentSize", Ui<InputField>("SegmentSize", settings), "m_segmentPlusButton", Ui<Button>("SegmentPlus", settings),
            "m_segmentMinusButton", Ui<Button>("SegmentMinus", settings), "m_segmentBubbleAdditionsText", Ui<InputField>("SegmentAdditions", settings),
            "m_segmentBubbleAdditionsPlusButton", Ui<Button>("SegmentAdditionsPlus", settings),
            "m_segmentBubbleAdditionsMinusButton", Ui<Button>("SegmentAdditionsMinus", settings),
            "m_superChompClearCountText", Ui<InputField>("SuperChompClearRatio", settings),
            "m_segmentSeparator", Build.Make<SegmentSeparator>(Child("SegmentSeparator", editor.transform).gameObject, "m_linePrefab", line, "m_ghostHousePrefab", line),
            "m_champGhostEditorDrawLine", Build.Make<ChampGhostEditorDrawLine>(Child("ChampGhostLines", editor.transform).gameObject, "m_linePrefab", line),
            "m_fruitGameObjects", new[] { Child("Fruit", settings).gameObject }, "m_babyGameObjects", new[] { Child("Baby", settings).gameObject });
        Transform ghostAttack = Panel(editor, "m_ghostAttack", "GhostAttack", settings);
        foreach (var (boss, first) in new[] { ("Small", 1), ("Med", 2), ("Big", 3) })
        {
            for (int i = first; i <= 4; i++)
            {
                foreach (var (kind, method) in new[] { ("Rotation", "Rotation"), ("HowMany", "HowMuch"), ("HowOften", "HowOften") })
                {
                    Set(editor, "m_" + boss.ToLower() + "Boss" + kind + i + "Field", Call(boss + "Boss" + kind + i, ghostAttack, editor, "ButtonClick" + boss + "Boss" + method, i));
                }
            }
        }
        Transform championship = Panel(editor, "m_championshipMode", "Championship", settings);
        var ghosts = new List<Dropdown>();
        var delays = new List<Text>();
        for (int n = 1; n <= 10; n++)
        {
            foreach (string side in new[] { "Left", "Center", "Right" })
            {
                ghosts.Add(Drop("Release" + n + side, championship, new string[0], editor, "ChampionshipGhostTypeDropDownChanged_" + n + "_" + side));
            }
            delays.Add(Call("Release" + n + "Delay", championship, editor, "ChampionGhostTypeThrowDelayChanged_" + n, 0));
        }
        Set(editor, "m_powerPelletFillRate", Ui<InputField>("PowerPelletFillRate", championship), "m_ghostReleaseRate", Ui<Text>("GhostReleaseRate", championship),
            "m_powerPelletDuration", Call("PowerPelletDuration", championship, editor, "ButtonClickPowerPelletDuration", 0),
            "m_ghostTypeDropDownList", ghosts.ToArray(), "m_ghostTypeTextThrowDelay", delays.ToArray(),
            "m_inGameBoosters", Boosters("InGame", typeof(BoosterType.EditorBoosterTypesInGame), settings, editor),
            "m_preGameBoosters", Boosters("PreGame", typeof(BoosterType.EditorBoosterTypesPreGame), settings, editor));
        ghostAttack.gameObject.SetActive(false);
        championship.gameObject.SetActive(false);
    }

    private static Dropdown[] Boosters(string kind, Type options, Transform parent, PacPopLevelEditor editor)
    {
        return Enumerable.Range(1, 3).Select(n => Drop(kind + "Booster" + n, parent, Names(options), editor, kind + "BoosterDropDownChanged" + n)).ToArray();
    }

    // The board's grid: a circle a cell, and the emoji chunk markers of an 8-row cycle (two chunks of four rows).
    private static BoardGridDrawer GridDrawer()
    {
        GameObject[] markers = { BubblePrefabs.Art("ChunkMarkerA"), BubblePrefabs.Art("ChunkMarkerB") };
        var layouts = new[] { 0, 4 }.Select(top => new BoardGridDrawer.EmojiBoardGridLayout
        {
            positions = (from row in Enumerable.Range(top, 4) from col in Enumerable.Range(0, 11) select new BoardGridDrawer.EmojiGrid { col = col, row = row }).ToArray()
        }).ToArray();
        GameObject circle1 = BubblePrefabs.Art("GridCircle1"), circle2 = BubblePrefabs.Art("GridCircle2");
        return Engine.Prefab(() => Build.Make<BoardGridDrawer>(new GameObject("BoardGridDrawer"), "circle1Prefab", circle1, "circle2Prefab", circle2,
            "m_emojiChunkMarkers", markers, "m_emojiChunkLayout", layouts));
    }

    // A brush on go with its fields; its icon key (and icon) is its name.
    private static Component Brush(Transform go, Type type, Dictionary<string, Sprite> icons, params object[] fields)
    {
        Component brush = go.gameObject.AddComponent(type);
        Set(brush, fields.Concat(new object[] { "m_iconKey", go.name }).ToArray());
        icons[go.name] = new Sprite { name = go.name };
        Build.Fill(brush);
        return brush;
    }

    // A tab toggle and its panel, as LevelEditor's NameTab/NamePanel fields (on: shown at the start); the tabs are one
    // toggle group on parent, so one panel is always open.
    private static Transform Tab(LevelEditor editor, string name, Transform parent, bool on)
    {
        Toggle tab = Build.Make<Toggle>(Child(Title(name) + "Tab", parent).gameObject, "m_IsOn", on);
        tab.group = Build.Add<ToggleGroup>(parent.gameObject);
        Set(editor, name + "PanelTab", tab);
        Transform panel = Build.Object(Title(name) + "Panel", parent, typeof(RectTransform)).transform;
        Set(editor, name + "Panel", panel);
        return panel;
    }

    // PacPopLevelEditor's field+"PanelTab" toggle and field+"Panel"; hidden until its tab is on.
    private static Transform Panel(PacPopLevelEditor editor, string field, string name, Transform parent)
    {
        Transform panel = Build.Object(name + "Panel", parent, typeof(RectTransform)).transform;
        Set(editor, field + "PanelTab", Ui<Toggle>(name + "Tab", parent), field + "Panel", panel);
        return panel;
    }

    // A value shown on a button whose click (set in the Inspector) calls the editor's method.
    private static Text Call(string name, Transform parent, MonoBehaviour editor, string method, int argument)
    {
        GameObject go = Build.Object(name, parent, typeof(Text), typeof(Button));
        Build.Make<ClickCall>(go, "target", editor, "method", method, "argument", argument);
        return go.GetComponent<Text>();
    }

    // A dropdown showing its value in a caption; its changes (set in the Inspector) call the editor's method.
    private static Dropdown Drop(string name, Transform parent, string[] options, MonoBehaviour editor = null, string method = null)
    {
        GameObject go = Build.Object(name, parent);
        Dropdown drop = Build.Make<Dropdown>(go, "captionText", Ui<Text>(name + "Caption", go.transform));
        drop.AddOptions(options.ToList());
        if (method != null)
        {
            MethodInfo call = editor.GetType().GetMethod(method);
            drop.onValueChanged.AddListener(value => call.Invoke(editor, new object[] { value }));
        }
        return drop;
    }

    // The bubble type whose prefab in the database is of exactly that class, or 0.
    private static int TypeOf(BubbleDatabase db, Type bubble)
    {
        return Prefabs(db).FirstOrDefault(p => p.Value.GetComponent(bubble)?.GetType() == bubble).Key;
    }

    private static Dictionary<int, GameObject> Prefabs(BubbleDatabase db)
    {
        return (Dictionary<int, GameObject>)typeof(BubbleDatabase).GetField("m_bubblePrefabs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(db);
    }

    // An enum's names in the order they are declared, as a designer lists them in a dropdown.
    private static string[] Names(Type type)
    {
        return type.GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => f.Name).ToArray();
    }

    private static string Title(string name)
    {
        return char.ToUpper(name[0]) + name.Substring(1);
    }

    private static IEnumerable<BubbleColorMask> Colors()
    {
        return Enum.GetValues(typeof(BubbleColorMask)).Cast<BubbleColorMask>().Where(c => c != BubbleColorMask.none);
    }

    private static T Ui<T>(string name, Transform parent) where T : Component
    {
        return Build.Object(name, parent, typeof(T)).GetComponent<T>();
    }

    private static Transform Child(string name, Transform parent)
    {
        return Build.Object(name, parent).transform;
    }

    private static void Set(object target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            Build.Set(target, (string)fields[i], fields[i + 1]);
        }
    }
}
