// The Gameplay scene's HUD prefab and the popups of a round.
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

public static class HudPrefabs
{
    // The GameplayHUD prefab (with FrenzyMeter and meters) that ActualGame instantiates.
    public static BaseGameplayHUD GameplayHud()
    {
        return null;
    }

    // The popups of a round (pause, second chance, win/tally, fail), as the Gameplay scene's PopupService lists them.
    public static List<PopupConfig> RoundPopups()
    {
        return new List<PopupConfig>();
    }
}
