// The special bubbles of the BubbleDatabase: a prefab for each bubble class under its fixed type id. Ids that the code
// names: 5 anchor cloud (EmojiBlitzService), 9/46/58/64 the supers, 60 the power pellet, 68 rainbow, 69 super blast,
// 79 bomb (FoodBubbleShooter), 59/61/62/63 the ghosts (ChampionshipGhostHelpers), 80/81 the goodie boxes (EmojiBlitzService:
// a common and a rare emoji), 10 the clock (NodeData.json's time power-up). The others are ours.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuameVio.Basics;
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.BoardTypes;
using QuameVio.Emoji;
using UnityEngine;
using static BubblePrefabs;

public static class SpecialBubblePrefabs
{
    /// <summary>
    /// Make reads this and s_pops while it fills a bubble's empty colour tables, so Add assigns
    /// both before building any bubble; every bubble that takes them shares the same array rather
    /// than a copy.
    /// </summary>
    private static ColorGameObjectPlacement[] s_art;
    private static ColorGameObjectPair[] s_pops;

    // art: the coloured art by colour; pops: the pop effect by colour.
    public static void Add(Dictionary<int, GameObject> db, ColorGameObjectPlacement[] art, ColorGameObjectPair[] pops)
    {
        s_art = art;
        s_pops = pops;
        // One ingredient art per colour entry, keeping its colour and named after the coloured
        // art: an entry whose art is "RedArt" gets "IngredientRedArt".
        var ingredientArt = art.Select(a => new ColorGameObjectPlacement { color = a.color, gameObject = IngredientArt(a.gameObject.name) }).ToArray();
        // Row i is the move pattern of ghosts[i]: Pinky goes downLeft then downRight, and with the
        // looping pattern mode it repeats these two steps.
        var ghostMoves = new[]
        {
            new[] { ChampionshipGhostDirections.downLeft, ChampionshipGhostDirections.downRight },
            new[] { ChampionshipGhostDirections.downTwo, ChampionshipGhostDirections.doNothing },
            new[] { ChampionshipGhostDirections.downRight, ChampionshipGhostDirections.downTwo },
            new[] { ChampionshipGhostDirections.doNothing, ChampionshipGhostDirections.downLeft },
        };
        // Each pair is a ghost's name and its fixed type id; the name becomes the prefab's name
        // with "Ghost" appended.
        var ghosts = new[] { ("Pinky", 59), ("Blinky", 61), ("Inky", 62), ("Clyde", 63) };
        for (int i = 0; i < ghosts.Length; i++)
        {
            // Each ghost gets its own AudioDatabase holding one clip under the key
            // "ghostRegenerate".
            var audio = ScriptableObject.CreateInstance<AudioDatabase>();
            Build.Set(audio, "m_keyedAudioDictionary", new Dictionary<string, AudioClip> { { "ghostRegenerate", new AudioClip { name = "ghostRegenerate" } } });
            db[ghosts[i].Item2] = Make<ChampionshipModeGhost>(ghosts[i].Item1 + "Ghost", "m_basicMovePattern", ghostMoves[i], "m_audioDB", audio,
                "m_patternMode", ChampionshipGhostPatternMode.looping);
        }
        // Ids are dictionary keys, so each assignment replaces whatever db already held under that
        // id; ids not set here, such as 1, 2, 5 or 45, keep their earlier entries.
        db[0] = Make<UnsupportedBubble>("UnsupportedBubble");
        // The plain coloured bubble's random art is the art entry whose colour is none; First
        // throws InvalidOperationException when art has no such entry.
        db[3] = Make<ColoredBubble>("ColoredBubble", "randomBubbleArtPrefab", art.First(a => a.color == BubbleColorMask.none).gameObject);
        db[4] = Make<WildcardBubble>("WildcardBubble");
        db[6] = Make<FoodBubble>("FoodBubble");
        db[7] = Make<IngredientBubble>("IngredientBubble", "artPrefabPairs", ingredientArt);
        db[8] = Make<ColorlessFoodBubble>("ColorlessFoodBubble", "m_flyToEffectPrefab", FlyTo<PacFriendFlyToEffect>("FruitFlyTo"));
        db[9] = Make<PacPopVerticalStrikeBubble>("VerticalStrikeBubble");
        db[10] = Make<ClockBubble>("ClockBubble", "m_flyToEffectPrefab", FlyTo<ClockFlyToEffect>("ClockFlyTo"));
        db[11] = Make<CatScratchBubble>("CatScratchBubble");
        db[12] = Make<CatNipBubble>("CatNipBubble", "m_radius", 3);
        db[13] = Make<RacoonBubble>("RacoonBubble");
        db[14] = Make<FireworkBubble>("FireworkBubble");
        db[15] = Make<RocketBubble>("RocketBubble");
        db[16] = Make<WaveBlastBubble>("WaveBlastBubble");
        db[17] = Make<SpeakerBubble>("SpeakerBubble");
        db[18] = Make<WaterBalloonBubble>("WaterBalloonBubble");
        db[19] = Make<MultiHitWildcardBubble>("MultiHitWildcardBubble");
        db[20] = Make<PlusBubble>("PlusBubble");
        db[21] = Make<MovingSteelBubble>("MovingSteelBubble");
        db[22] = Make<PinkyBubble>("PinkyBubble", "m_layer", 2);
        db[23] = Make<RetractableSpikeBubble>("SpikeBubble");
        db[24] = Make<SteelChompBubble>("SteelChompBubble");
        db[25] = Make<VanishingBubble>("VanishingBubble");
        db[26] = Make<SmokeBubble>("SmokeBubble");
        db[27] = Make<MorphBubble>("MorphBubble");
        db[28] = Make<MirrorBubble>("MirrorBubble", "m_layer", 1);
        db[29] = Make<BlinkyBubble>("BlinkyBubble");
        db[30] = Make<GlitchBubble>("GlitchBubble", "artPrefab", Art("GlitchArt", typeof(ParticleSystem)));
        db[31] = Make<MatchCloudBubble>("MatchCloudBubble");
        db[32] = Make<BirdBubble>("BirdBubble");
        db[33] = Make<CatMatBubble>("CatMatBubble");
        db[34] = Make<SpikeyBubble>("SpikeyBubble");
        db[35] = Make<KittyLitterBubble>("KittyLitterBubble");
        db[36] = Make<PacGlassBubble>("PacGlassBubble");
        db[37] = Make<CopyBubble>("CopyBubble");
        db[38] = Make<YarnBallBubble>("YarnBallBubble");
        db[39] = Make<SuperPowerModifierBubble>("SuperPowerModifierBubble");
        // One pair per SuperType value, with a pop and a trail effect named after it, as
        // "SuperFill" + t + "Pop" and "SuperFill" + t + "Trail".
        db[40] = Make<SuperFillBubble>("SuperFillBubble", "m_popEffects", Enum.GetValues(typeof(SuperType)).Cast<SuperType>().Select(t =>
            new SuperFillBubble.SuperPopEffectPair { superType = t, popEffect = PopEffect("SuperFill" + t + "Pop"), trailEffect = PopEffect("SuperFill" + t + "Trail") }).ToArray());
        db[41] = Make<SuperDrainBubble>("SuperDrainBubble");
        db[42] = Make<PacPopFireballBubble>("PacPopFireballBubble");
        db[43] = Make<FireballBubble>("FireballBubble");
        db[44] = Make<SuperPowerPellet>("SuperPowerPellet");
        db[46] = Make<SuperChompBubble>("SuperChompBubble");
        db[58] = Make<SplitChompSuper>("SplitChompSuper");
        db[60] = Make<ChampModePowerPellet>("PowerPelletBubble");
        db[64] = Make<SuperBounceBubble>("SuperBounceBubble");
        db[68] = Make<RainbowBubble>("RainbowBubble");
        db[69] = Make<SuperBlastBubble>("SuperBlastBubble", "m_radius", 3);
        db[79] = Make<BombBubble>("BombBubble");
        db[80] = Make<EmojiBubbleCommon>("EmojiBubbleCommon", "FlyToEffectPrefabEmoji", FlyTo<EmojiFlyToEffect>("EmojiFlyTo"));
        db[81] = Make<EmojiBubbleRare>("EmojiBubbleRare", "FlyToEffectPrefabEmoji", FlyTo<EmojiFlyToEffect>("RareEmojiFlyTo"));
    }

    // A bubble of class T: its art placement, the given fields, and for every other prefab field a pooled art (with an
    // Animator, as the art's state machine) or, for an effect field, a pooled particle effect; colour tables get the colours'.
    private static GameObject Make<T>(string name, params object[] fields) where T : BaseBubble
    {
        return Engine.Prefab(() =>
        {
            GameObject go = Bubble(name);
            Transform placement = Build.Object("ArtPlacement", go.transform).transform;
            T bubble = go.AddComponent<T>();
            bubble.artPlacement = placement;
            // fields alternates a field name and its value, so i steps by two; an odd count makes
            // fields[i + 1] throw IndexOutOfRangeException.
            for (int i = 0; i < fields.Length; i += 2)
            {
                Build.Set(bubble, (string)fields[i], fields[i + 1]);
            }
            // Runs after the given fields are set and touches only fields that are still null, so
            // a given value is never replaced.
            foreach (FieldInfo f in Cloner.SerializedFields(typeof(T)))
            {
                object value = f.GetValue(bubble);
                if (f.FieldType == typeof(GameObject) && (GameObject)value == null)
                {
                    // TrimStart strips every leading 'm' and '_', so "m_popEffect" becomes
                    // "popEffect".
                    string part = f.Name.TrimStart('m', '_');
                    // "effect" matches in any case and "VFX" only in upper case: on
                    // FireworkBubble, "m_popEffect" gets PopEffect("FireworkBubble_popEffect"),
                    // while "m_idleArt" gets Art("FireworkBubble_idleArt") with an Animator.
                    bool effect = part.IndexOf("effect", StringComparison.OrdinalIgnoreCase) >= 0 || part.Contains("VFX");
                    f.SetValue(bubble, effect ? PopEffect(name + "_" + part) : Art(name + "_" + part, typeof(Animator)));
                }
                else if (value == null && f.FieldType == typeof(ColorGameObjectPlacement[]))
                {
                    // A null colour table takes the colour art handed to Add, the same array for
                    // every bubble.
                    f.SetValue(bubble, s_art);
                }
                else if (value == null && f.FieldType == typeof(ColorGameObjectPair[]))
                {
                    // A null colour pair table takes the per-colour pop effects handed to Add.
                    f.SetValue(bubble, s_pops);
                }
            }
            Build.Fill(bubble);
            // SoundPrefabs.Add gives the bubble's buttons, toggles, popups and one-shot animations
            // their sound components, fills its sequential sound sets with eight notes, and
            // returns the bubble object itself.
            return SoundPrefabs.Add(go);
        });
    }

    // The effect that carries a collectible to the HUD: pooled, it flies and calls back.
    private static GameObject FlyTo<T>(string name) where T : FlyToThenEffect
    {
        // Pooled like bubble art, with the effect class T and a SpriteRenderer to draw the flying
        // collectible.
        return Poolable<BubbleArtPoolable>(name, typeof(T), typeof(SpriteRenderer));
    }

    // A coloured art that also shows an ingredient (the game names no ingredient: the default one).
    private static GameObject IngredientArt(string name)
    {
        return Engine.Prefab(() =>
        {
            GameObject go = Build.Object("Ingredient" + name, null, typeof(SpriteRenderer));
            // A single pair under the enum's zero value, so the ingredient sprite is the same
            // whatever ingredient the bubble holds.
            var pair = new IngredientBubbleArt.IngredientSpritePair { ingredientType = default(IngredientType), sprite = new Sprite { name = "Ingredient" } };
            Build.Make<IngredientBubbleArt>(go, "ingredientSpritePairs", new[] { pair });
            return go;
        });
    }
}
