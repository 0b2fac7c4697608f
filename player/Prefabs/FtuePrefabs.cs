// The tutorial (FTUE): FTUEManager with its steps (Resources/FTUE/FTUEDatabase.json, written through StringEncryption as its
// LoadFromJson reads it), the scrim, the dialog box and the steps' prefabs; FTUEForceLevel's scripted layouts; the title's Facebook hook.
using System.Collections.Generic;
using System.IO;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;
using Replacement = QuameVio.Emoji.FTUEForceLevel.BubbleReplacement;

public static class FtuePrefabs
{
    // The manager of a scene: scrim and dialog box hidden until a step shows them, the parent of the steps' prefabs.
    public static FTUEManager Manager()
    {
        var go = new GameObject("FTUEManager");
        var scrim = Build.Make<TargetingScrim>(Build.Object("Scrim", go.transform, typeof(ScrimHit)), "area", new Rect(-540f, -960f, 1080f, 1920f));
        scrim.center.gameObject.AddComponent<CanvasGroup>();
        scrim.HideScrim();
        GameObject box = Build.Object("FTUEDialogBox", go.transform, typeof(RectTransform));
        Text text = Build.Object("FTUEText", box.transform, typeof(Text)).GetComponent<Text>();
        box.SetActive(false);
        return Build.Make<FTUEManager>(go, "m_scrim", scrim, "m_FTUEDatabase", Database(), "m_FTUEDialogBox", box.GetComponent<RectTransform>(), "m_FTUEDialogText", text);
    }

    // The scripted rounds' fixed cells (offset right, rows up from the bottom row, bubble type, colour index): round 1 a pair
    // of the first shot's colour in the middle, a bomb on the right and a pair of bombs on the left; round 2 an emoji
    // between two bubbles of the first shot's colour.
    public static FTUEForceLevel ForceLevel(GameObject go, BubbleDatabase bubbles)
    {
        return Build.Make<FTUEForceLevel>(go, "bubbleDatabase", bubbles, "replacements", Layout(4, 0, 1, 1, 5, 0, 1, 1, 8, 0, 79, 0, 1, 0, 79, 0, 2, 0, 79, 0),
            "replacements2", Layout(5, 0, 80, 0, 4, 0, 1, 0, 6, 0, 1, 0));
    }

    // The title's Facebook button holds Play while it connects.
    public static GameObject Title(GameObject screen)
    {
        foreach (Button button in screen.GetComponentsInChildren<Button>(true))
        {
            if (button.name == "FacebookButton")
            {
                button.gameObject.AddComponent<FTUEFacebookButtonHandler>();
            }
        }
        return screen;
    }

    private static FTUEDatabase Database()
    {
        var db = ScriptableObject.CreateInstance<FTUEDatabase>();
        db.LoadFromJson(Path.Combine(Application.dataPath, "Resources", "FTUE", "FTUEDatabase.json"));
        db.GetFTUE("FTUE_Pre_PregameScreen").prefab = Pop("FTUEPregame", "FTUEPlayButton", typeof(FTUEPlayButton));
        db.GetFTUE("FTUE_Pre_HighFiveSuperDescription").prefab = Pop("FTUEHighFive", "HighFivePlayButton", typeof(PlayGameOnClick));
        db.GetFTUE("FTUE_PR1_Missions").prefab = Engine.Prefab(() =>
        {
            // Its intro's animation event moves the step on; its button closes it.
            GameObject go = Build.Object("FTUEMissions", null, typeof(Animator), typeof(FTUEProgress));
            Animator.State intro = go.GetComponent<Animator>().AddState("Intro");
            intro.next = "Shown";
            go.GetComponent<Animator>().AddState("Shown").behaviours.Add(StateEvent.Make("FTUETic", null, false));
            Build.Make<ClickCall>(Build.Object("FTUEOkButton", go.transform, typeof(Button)), "target", go.GetComponent<FTUEProgress>(), "method", "FTUETic");
            return go.transform;
        });
        db.GetFTUE("FTUE_PR2_CollectionRewards").prefab = Engine.Prefab(() =>
        {
            // Its button, over the whole screen, closes it.
            GameObject go = Build.Object("FTUECollectionRewards", null, typeof(FTUEProgress));
            Build.Make<ClickCall>(Build.Object("FTUEScreenButton", go.transform, typeof(Button), typeof(ScreenButton)), "target", go.GetComponent<FTUEProgress>(), "method", "FTUETic");
            return go.transform;
        });
        return db;
    }

    // A step's prefab: a button with the given component.
    private static Transform Pop(string name, string button, System.Type component)
    {
        return Engine.Prefab(() =>
        {
            GameObject go = Build.Object(name, null);
            Build.Object(button, go.transform, typeof(Button), component);
            return go.transform;
        });
    }

    private static List<Replacement> Layout(params int[] cells)
    {
        var list = new List<Replacement>();
        for (int i = 0; i < cells.Length; i += 4)
        {
            list.Add(new Replacement { offsetToRight = cells[i], offsetUpFromBottom = cells[i + 1], bubbleDataKey = cells[i + 2], colorIndex = cells[i + 3] });
        }
        return list;
    }
}
