/*
 * Serializable struct holding one mission instance's progress: its ID, cohort, required total,
 * current progress and the progress the HUD has already shown. Each event method loads the
 * MissionData on first use through SetupData, checks that the mission type matches the event, then
 * applies the character filter and, for most events, the frenzy timeframe filter before adding to
 * progress. Because this is a struct, the methods change the copy they are called on and return
 * it, so a caller must store the returned value, for example back into a list, or the change is
 * lost. The mission reference and frenzy flag are not serialized.
 */
using System;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Emoji
{
	[Serializable]
	public struct ActiveMission
	{
		public string missionId;
		public int cohort;

		int _totalRequired;
		public int totalRequired { get{return _totalRequired;} set{_totalRequired = value;} }

		/// <summary>
		/// Never clamped to totalRequired; count events add one, while score and collect events add
		/// the given amount.
		/// </summary>
		int _progress;
		public int progress {get{return _progress;} set{_progress = value;}}

        /// <summary>
        /// Progress value last displayed by the HUD; MissionHUDItem animates from this to progress
        /// and then makes them equal.
        /// </summary>
        int _seenProgress;
        public int seenProgress { get {return _seenProgress;} set {_seenProgress = value;} }

        [NonSerialized]
        public MissionData mission;

        /// <summary>
        /// Set by EnterFrenzy and cleared by ScoreFrenzyPoints; it lives only in this copy of the
        /// struct and RightTime reads it.
        /// </summary>
        [NonSerialized]
        private bool frenzy;

		public ActiveMission(ActiveMission original)
		{
			missionId		= original.missionId;
			cohort			= original.cohort;
			// The backing fields are zeroed first because a struct constructor must assign every
			// field before it may call the property setters.
			_totalRequired	= 0;
			_progress		= 0;
			_seenProgress	= 0;
			progress 		= original.progress;
			totalRequired	= original.totalRequired;
            seenProgress    = original.seenProgress;

            // The copy drops the cached mission and frenzy state, so its next event reloads the
            // data and starts outside frenzy.
            mission = null;
            frenzy = false;
        }

		public ActiveMission(string aMissionId, int aCohort, int amount)
		{
			missionId		= aMissionId;
			cohort 			= aCohort;
			_totalRequired	= 0;
			_progress		= 0;
			_seenProgress	= 0;
			totalRequired 	= amount;
			progress		= 0;
            seenProgress    = 0;

            mission = null;
            frenzy = false;
        }

        public ActiveMission BubblePopped(IBubble bubble)
        {
            SetupData();

            // Counts only colored bubbles: with color none any colored bubble adds one, otherwise
            // the bubble's mask must pass IsColor against the mission's color.
            if (mission.missionType == Emoji.MissionType.PopColorBubbles)
            {
                if (RightCharacter() && RightTime())
                {
                    ColoredBubbleBase colorBubble = bubble as ColoredBubbleBase;

                    if (colorBubble != null)
                    {
                        if (mission.color == BubbleColorMask.none)
                        {
                            progress++;
                        }
                        else if (mission.color.IsColor(colorBubble.bubbleColorMask))
                        {
                            progress++;
                        }
                    }
                }
            }

            return this;
        }

        public ActiveMission BubbleDropped(IBubble bubble)
        {
            SetupData();

            if (mission.missionType == Emoji.MissionType.DropColorBubbles)
            {
                if (RightCharacter() && RightTime())
                {
                    ColoredBubbleBase colorBubble = bubble as ColoredBubbleBase;

                    if (colorBubble != null)
                    {
                        if (mission.color == BubbleColorMask.none)
                        {
                            progress++;
                        }
                        else if (mission.color.IsColor(colorBubble.bubbleColorMask))
                        {
                            progress++;
                        }
                    }
                }
            }

            return this;
        }

        public ActiveMission PowerupActivated(IBubble bubble)
		{
            SetupData();

            if (mission.missionType == Emoji.MissionType.ActivatePowerup)
            {
                if (RightCharacter() && RightTime())
                {
                    IPowerUp powerUp = bubble as IPowerUp;

                    if (powerUp != null)
                    {
                        // targetSelect holds a PowerUpType as an int. AnyPowerup keeps the
                        // IPowerUp cast, so any power-up counts; each other listed value recasts
                        // to its concrete bubble class, so with Bomb selected a RocketBubble casts
                        // to null and adds nothing. A value with no case also keeps the IPowerUp
                        // cast.
                        switch (mission.targetSelect)
                        {
                            case (int)PowerUpType.AnyPowerup:
                                {
                                    break;
                                }

                            case (int)PowerUpType.TimeExtender:
                                {
                                    powerUp = bubble as ClockBubble;

                                    break;
                                }

                            case (int)PowerUpType.Bomb:
                                {
                                    powerUp = bubble as BombBubble;
								
                                    break;
                                }
							
                            case (int)PowerUpType.Copy:
                                {
                                    powerUp = bubble as CopyBubble;
								
                                    break;
                                }
							
                            case (int)PowerUpType.Rocket:
                                {
                                    powerUp = bubble as RocketBubble;
								
                                    break;
                                }
							
                            case (int)PowerUpType.WaveBlast:
                                {
                                    powerUp = bubble as WaveBlastBubble;
								
                                    break;
                                }
							
                            case (int)PowerUpType.Firework:
                                {
                                    powerUp = bubble as FireworkBubble;
								
                                    break;
                                }
							
                            case (int)PowerUpType.WaterBalloon:
                                {
                                    powerUp = bubble as WaterBalloonBubble;
								
                                    break;
                                }
							
                            case (int)PowerUpType.Speaker:
                                {
                                    powerUp = bubble as SpeakerBubble;
								
                                    break;
                                }
                        }

                        if (powerUp != null)
                        {
                            progress++;
                        }
                    }
                }
            }

			return this;
		}

		public ActiveMission SuperActivated()
		{
			SetupData();

			if (mission.missionType == Emoji.MissionType.UseSuper)
			{
				if(RightCharacter() && RightTime())
				{
					progress++;
				}
			}

			return this;
		}

		public ActiveMission ScorePoints(int points)
		{
			SetupData();

            // Adds the full point amount; for a DuringFrenzy mission the points count only while
            // the frenzy flag is set.
            if (mission.missionType == Emoji.MissionType.ReachTargetScores)
			{
				if(RightCharacter() && RightTime())
				{
                    Debug.Log("Points added for mission");
					progress += points;
				}
			}

			return this;
		}

        public ActiveMission ScoreFrenzyPoints(int points)
        {
            SetupData();

            // Frenzy is cleared before the check, so the timeframe is tested against the mission's
            // modifier directly instead of RightTime, which would now fail for every DuringFrenzy
            // mission. Only DuringFrenzy missions gain these points.
            frenzy = false;

            if (mission.missionType == Emoji.MissionType.ReachTargetScores)
            {
                if (RightCharacter() && mission.timeframeMod == Emoji.TimeframeModifier.DuringFrenzy)
                {
                    Debug.Log("Points added for mission");
                    progress += points;
                }
            }

            return this;
        }

        public ActiveMission EnterFrenzy()
        {
            SetupData();

            // The flag is set before RightTime runs, so an enter-frenzy mission limited to
            // DuringFrenzy still counts this entry.
            frenzy = true;

            if (mission.missionType == Emoji.MissionType.EnterFrenzy)
            {
                if (RightCharacter() && RightTime())
                {
                    progress++;
                }
            }

            return this;
        }

        public ActiveMission NewHighScore()
        {
            SetupData();

            // High-score and round events check only the character, not the frenzy timeframe.
            if (mission.missionType == Emoji.MissionType.GetNewHighScore)
            {
                if (RightCharacter())
                {
                    progress++;
                }
            }

            return this;
        }

		public ActiveMission PlayRound()
		{
			SetupData();

			if (mission.missionType == Emoji.MissionType.PlayRounds)
			{
				if(RightCharacter())
				{
                    Debug.Log("rounds added for mission");
					progress++;
				}
			}

			return this;
		}

		public ActiveMission CollectEmojis(int amount)
		{
			SetupData();

			if (mission.missionType == Emoji.MissionType.CollectEmoji)
			{
				if(RightCharacter() && RightTime())
				{
					progress += amount;
				}
			}

			return this;
		}

        public ActiveMission CollectEmojiCharacter(int amount)
        {
            SetupData();

            if (mission.missionType == Emoji.MissionType.CollectEmojiCharacter)
            {
                if (RightCharacter() && RightTime())
                {
                    progress += amount;
                }
            }

            return this;
        }

        void SetupData()
        {
            // Loaded once and then reused; the copy constructor clears it so the next event loads
            // it again.
            if(mission == null)
            {
                mission = MissionService.instance.GetMissionData(missionId);
            }
        }

        bool RightCharacter()
        {
            // The character must match only when the mission uses the WithCharacter modifier; any
            // other modifier passes.
            if(mission.missionMod == Emoji.MissionModifier.WithCharacter)
            {
                if(SaveService.Instance.playerData.activeCharacter != mission.charSelect)
                {
                    return false;
                }
            }

            return true;
        }

        bool RightTime()
        {
            // Only DuringFrenzy missions depend on the frenzy flag; every other timeframe passes.
            if(mission.timeframeMod == Emoji.TimeframeModifier.DuringFrenzy)
            {
                if(frenzy == false)
                {
                    return false;
                }
            }

            return true;
        }

		public override string ToString ()
		{
			// With cohort 0, ID m1, progress 3, seen 2 and total 10 this gives: questCohort '0',
			// papaQuestId 'm1', progress '3/10', seenProgress '2/10'.
			string log = string.Empty;

			log += "questCohort '" + cohort + "'";
			log += ", papaQuestId '" + missionId + "'";
			log += ", progress '" + progress + "/" + totalRequired + "'";
            log += ", seenProgress '" + seenProgress + "/" + totalRequired + "'";

            return log;
		}
	}
}
