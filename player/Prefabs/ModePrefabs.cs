// The mode rounds that the level's GameMode picks (ActualGame knows Challenge, TestGame all three): the Challenge,
// Championship (ghost house on a PacBoard, segments, the HUD wipe) and Ghost Attack shooters with their HUDs; their turn
// loops are PlaymakerBubbleShooter's. And the pachinko under the launcher: ghost bumpers and the zones dropped bubbles land in.
using System;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;

public static class ModePrefabs
{
    // Gives the level prefabs the shooter and HUD of each mode.
    public static void Add(BubbleDatabase database, ActualGame game, TestGame test)
    {
        FoodBubbleShooter challenge = Shooter(database, typeof(ChallengeModeBubbleShooter));
        BaseGameplayHUD challengeHud = HudPrefabs.GameplayHud(typeof(GameplayHUDChallenge));
        Set(game, "m_challengeModeBubbleShooter", challenge, "m_challengeModeHudPrefab", challengeHud);
        Set(test, "m_challengeModeBubbleShooter", challenge, "m_challengeModeHudPrefab", challengeHud,
            "m_championshipBubbleShooter", Shooter(database, typeof(ChampionshipBubbleShooter)), "m_championshipHudPrefab", HudPrefabs.GameplayHud(typeof(GameplayHUDChampion)),
            "m_ghostAttackBubbleShooter", Shooter(database, typeof(GhostAttackBubbleShooter)), "m_ghostAttackHudPrefab", HudPrefabs.GameplayHud(typeof(GameplayHUDGhostAttack)));
    }

    // A mode's shooter on a PacBoard, with Pac-Man's animation extension and the sounds the mode asks for by key.
    private static FoodBubbleShooter Shooter(BubbleDatabase database, Type type)
    {
        FoodBubbleShooter shooter = ShooterPrefabs.FoodShooter(database, type, typeof(PacBoard));
        var audio = ScriptableObject.CreateInstance<AudioDatabase>();
        var clips = new Dictionary<string, AudioClip>();
        foreach (string key in new[] { "levelTransition", "ScaredGhostSFX" })
        {
            clips[key] = new AudioClip { name = key };
        }
        Build.Set(audio, "m_keyedAudioDictionary", clips);
        return Engine.Prefab(() =>
        {
            Build.Set(shooter, "m_pacAnimBubbleShooterExtension", Build.Add<PacAnimBubbleShooterExtension>(shooter.gameObject));
            Build.Set(shooter, "m_audioDatabase", audio);
            if (shooter is ChampionshipBubbleShooter)
            {
                Build.Set(shooter, "m_audioDB", audio);
            }
            return shooter;
        });
    }

    // Under the launcher: four ghost bumpers that dropped bubbles bounce off (more than a bubble apart, and off the bubbles'
    // columns, so none sticks), and three zones across the bottom where they land, score and pop (the middle one is worth
    // most). Returns their colliders, which the launcher turns on.
    public static Collider2D[] Pachinko(GameObject launcher, GameObject effect)
    {
        var colliders = new List<Collider2D>();
        var bouncy = new PhysicsMaterial2D { name = "Bumper", bounciness = 0.6f };
        string[] ghosts = { "Blinky", "Pinky", "Inky", "Clyde" };
        for (int i = 0; i < ghosts.Length; i++)
        {
            GameObject go = Build.Object("Pachinko" + ghosts[i], launcher.transform);
            go.transform.localPosition = new Vector3(-3.75f + 2.5f * i, i == 0 || i == 3 ? -2f : -3f, 0f);
            var circle = go.AddComponent<CircleCollider2D>();
            circle.radius = 0.5f;
            circle.sharedMaterial = bouncy;
            Build.Make<PachinkoGhost>(go, "m_ghostID", i + 1);
            colliders.Add(circle);
        }
        int[] points = { 100, 250, 100 };
        for (int i = 0; i < points.Length; i++)
        {
            GameObject go = Build.Object("PachinkoZone" + (i + 1), launcher.transform);
            go.transform.localPosition = new Vector3(-4.4f + 4.4f * i, -5f, 0f);
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(4.4f, 2f);
            box.isTrigger = true;
            Build.Make<PachinkoZone>(go, "m_zoneID", 5 + i, "m_points", points[i], "m_effectToSpawn", effect);
            colliders.Add(box);
        }
        return colliders.ToArray();
    }

    private static void Set(object target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            Build.Set(target, (string)fields[i], fields[i + 1]);
        }
    }
}
