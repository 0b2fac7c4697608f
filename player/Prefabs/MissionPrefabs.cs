// The missions: MissionService with the mission and player-level databases that ship in Resources/Missions (written through
// StringEncryption by their SaveToJson), and the world map's mission HUD with its three slots and the level-up reward panel.
using System.IO;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;

public static class MissionPrefabs
{
    // MissionService on the services object, its serialized databases read from the shipped files.
    public static MissionService Service(GameObject services)
    {
        string folder = Path.Combine(Application.dataPath, "Resources", "Missions");
        var missions = ScriptableObject.CreateInstance<MissionDatabase>();
        missions.LoadFromJson(Path.Combine(folder, "MissionDatabase.json"));
        var levels = ScriptableObject.CreateInstance<PlayerLevelDatabase>();
        levels.LoadFromJson(Path.Combine(folder, "PlayerLevelDatabase.json"));
        return Build.Make<MissionService>(services, "m_MissionDatabase", missions, "m_PlayerLevelDatabase", levels);
    }

    // The mission HUD of the world screen: title, level and level bar, three mission slots (text, count, bar, swap for gems),
    // and the reward panel that the unlock animator shows on level-up and hides again when its animation ends.
    public static MissionHUDManager Hud(Transform parent)
    {
        GameObject go = Build.Object("MissionHud", parent, typeof(Animator));
        var hud = go.AddComponent<MissionHUDManager>();
        hud.titleText = Text(go, "TitleText", "Missions");
        for (int i = 1; i <= 3; i++)
        {
            Transform slot = Build.Object("MissionSlot" + i, go.transform).transform;
            hud.progressSlots.Add(slot);
            hud.progressItems.Add(Item(slot, i));
        }
        GameObject panel = Build.Object("RewardPanel", go.transform);
        hud.unlockText = Text(panel, "UnlockText", "");
        hud.gene = Build.Object("Gene", panel.transform);
        hud.blueGene = Build.Object("BlueGene", panel.transform);
        hud.booster = Build.Object("Booster", panel.transform);
        hud.pointValue = Build.Object("PointValue", panel.transform);
        hud.boosterText = Text(hud.booster, "BoosterText", "");
        hud.background = Build.Object("Background", panel.transform, typeof(Image)).GetComponent<Image>();
        Animator unlock = go.GetComponent<Animator>();
        unlock.AddState("Idle").behaviours.Add(StateEvent.Make(null, "RewardPanel", false));
        Animator.State reward = unlock.AddState("MissionReward", "MissionReward");
        reward.length = 3f;
        reward.next = "RewardDone";
        reward.behaviours.Add(StateEvent.Make("UnlockAnimationAudioTrigger", "RewardPanel", true));
        unlock.AddState("RewardDone").behaviours.Add(StateEvent.Make("EndUnlockVisual", "RewardPanel", false));
        hud.unlockAnimator = unlock;
        hud.levelProgressBar = Meter(go, "LevelProgressBar");
        Build.Fill(hud);
        return hud;
    }

    private static MissionHUDItem Item(Transform slot, int n)
    {
        GameObject go = Build.Object("Mission" + n, slot, typeof(Animator));
        var item = go.AddComponent<MissionHUDItem>();
        item.blurbText = Text(go, "Mission" + n + "Text", "");
        item.countText = Text(go, "Mission" + n + "Count", "");
        item.swapButton = Build.Object("Mission" + n + "Swap", go.transform, typeof(Button)).GetComponent<Button>();
        item.costText = Text(item.swapButton.gameObject, "Mission" + n + "SwapCost", "");
        item.progressBar = Meter(go, "Mission" + n + "Bar");
        item.animator = go.GetComponent<Animator>();
        Build.Fill(item);
        return item;
    }

    private static UIImagerFillMeter Meter(GameObject parent, string name)
    {
        return Build.Make<UIImagerFillMeter>(Build.Object(name, parent.transform));
    }

    private static Text Text(GameObject parent, string name, string text)
    {
        Text t = Build.Object(name, parent.transform, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }
}
