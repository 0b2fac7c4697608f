/*
 * Answers character questions by combining the tables in CharacterJSONData with the levels stored
 * in SaveService's player data. InitService must run before any lookup, because until then the
 * tables are a default struct whose arrays are null. Each parameterless overload reads the active
 * character or location from saved player data and delegates to the explicit overload.
 * PerformLevelUp is the only method here that writes: it resets the location's progress, sends an
 * analytics event, stores the new level and saves.
 */
using UnityEngine;

using QuameVio;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using QuameVio.ServerService;
using Utils;

public class EmojiCharacterService : IService, IAutoInitService
{
	/// <summary>
	/// Matches the five entries of each per-level table, so valid saved levels run from 0 to 4 and
	/// PerformLevelUp stops at 4.
	/// </summary>
	public const int NUMBER_OF_CHARACTER_LEVELS = 5;
	public const int GENE_UNLOCK_USER_LEVEL = 5;
	public const int JAILBREAK_UNLOCK_USER_LEVEL = 11;

	#region Fields

	/// <summary>
	/// Copy of the loaded tables, filled once by InitService.
	/// </summary>
	private CharacterJSONData m_characterData;

	#endregion // Fields

	public EmojiCharacterService()
	{
	}

	#region IAutoInitService implementation

	public void InitService ()
	{
		m_characterData = CharacterJSONData.CreateFromJSON ();
	}

	#endregion // IAutoInitService implementation

	#region Fill Rate

	public int GetCharacterFillRate ()
	{
		return GetCharacterFillRate (SaveService.Instance.playerData.activeCharacter);
	}

	/// <summary>
	/// Indexes the table directly by the saved level, so the level must be 0 to 4; a level of -1,
	/// which IsCharacterUnlocked treats as locked, is out of range. Example: Gene at level 3 gets
	/// 10 with the default tables.
	/// </summary>
	public int GetCharacterFillRate (CharacterEnum whichCharacter)
	{
		switch (whichCharacter)
		{
		case CharacterEnum.HIFIVE:
			{
				return m_characterData.HiFiveFillRateByLevel[GetCharacterLevel(CharacterEnum.HIFIVE)];
			}
		case CharacterEnum.GENE:
			{
				return m_characterData.GeneFillRateByLevel[GetCharacterLevel(CharacterEnum.GENE)];
			}
		case CharacterEnum.JAILBREAK:
			{
				return m_characterData.JailBreakFillRateByLevel[GetCharacterLevel(CharacterEnum.JAILBREAK)];
			}
		default:
			{
				Debug.LogError (this.GetType () + "::GetCharacterFillRate() - Character is not currently supported: " + whichCharacter);
				// Unsupported characters get 18, the level-0 fill rate in the default tables.
				return 18;
			}
		}
	}

	#endregion // Fill Rate

	#region Super Level

	public int GetCharacterSuperLevel ()
	{
		return GetCharacterSuperLevel (SaveService.Instance.playerData.activeCharacter);
	}

	/// <summary>
	/// Same lookup as the fill rate, but in the super radius tables; unsupported characters get 3,
	/// the default level-0 radius.
	/// </summary>
	public int GetCharacterSuperLevel (CharacterEnum whichCharacter)
	{
		switch (whichCharacter)
		{
		case CharacterEnum.HIFIVE:
			{
				return m_characterData.HiFiveSuperRadiusByLevel[GetCharacterLevel(CharacterEnum.HIFIVE)];
			}
		case CharacterEnum.GENE:
			{
				return m_characterData.GeneSuperRadiusByLevel[GetCharacterLevel(CharacterEnum.GENE)];
			}
		case CharacterEnum.JAILBREAK:
			{
				return m_characterData.JailBreakSuperRadiusByLevel[GetCharacterLevel(CharacterEnum.JAILBREAK)];
			}
		default:
			{
				Debug.LogError (this.GetType () + "::GetCharacterSuperLevel() - Character is not currently supported: " + whichCharacter);
				return 3;
			}
		}
	}

	#endregion // Super Level

	#region Character Level
	
	public int GetCharacterLevel ()
	{
		return GetCharacterLevel (SaveService.Instance.playerData.activeCharacter);
	}
	
	/// <summary>
	/// Returns the stored level, which can be -1 for a locked character; unsupported characters log
	/// an error and get 0.
	/// </summary>
	public int GetCharacterLevel (CharacterEnum whichCharacter)
	{
		switch (whichCharacter)
		{
		case CharacterEnum.HIFIVE:
			{
				return SaveService.Instance.playerData.hiFiveLevel;
			}
		case CharacterEnum.GENE:
			{
				return SaveService.Instance.playerData.geneLevel;
			}
		case CharacterEnum.JAILBREAK:
			{
				return SaveService.Instance.playerData.jailBreakLevel;
			}
		default:
			{
				Debug.LogError (this.GetType () + "::GetCharacterSuperLevel() - Character is not currently supported: " + whichCharacter);
				return 0;
			}
		}
	}

	public bool PerformLevelUp (EmojiLocationEnum whichLocation)
	{
		CharacterEnum whichCharacter = EmojiLocationEnumHelpers.LocationToCharacterEnum(whichLocation);
		return PerformLevelUp (whichCharacter);
	}

	/// <summary>
	/// Raises the level by one, clamped to the range 0 through 4, and returns true only when the
	/// stored level changes. Examples: level 2 becomes 3 and returns true; level 4 stays 4 and
	/// returns false, with nothing reset or saved; level -1 becomes 0, which IsCharacterUnlocked
	/// then treats as unlocked.
	/// </summary>
	public bool PerformLevelUp (CharacterEnum whichCharacter)
	{
		bool hasLeveledUp = false;

		int characterLevel = GetCharacterLevel (whichCharacter);
		int nextLevel = characterLevel + 1;

		if (nextLevel < 0)
		{
			nextLevel = 0;
		}
		if (nextLevel > NUMBER_OF_CHARACTER_LEVELS - 1)
		{
			nextLevel = NUMBER_OF_CHARACTER_LEVELS - 1;
		}
		
		if (nextLevel != characterLevel)
		{
			hasLeveledUp = true;

			// Resets the saved progress of the character's emoji location through the service
			// loader before the new level is stored.
			EmojiLocationEnum location = EmojiLocationEnumHelpers.CharacterToLocation (whichCharacter);
			IEmojiRescueService emojiRescueService = MBSingleton<BaseServiceLoader>.Get.GetService<IEmojiRescueService> ();
			emojiRescueService.ResetEmojiSetUserProgress(location);

			// The event reports the level counted from one, so reaching index 3 reports 4.
			Sony.Analytics.CharacterLevelUpEvent (whichCharacter, nextLevel + 1);
			switch (whichCharacter)
			{
			case CharacterEnum.HIFIVE:
				{
					SaveService.Instance.playerData.hiFiveLevel = nextLevel;
					break;
				}
			case CharacterEnum.GENE:
				{
					SaveService.Instance.playerData.geneLevel = nextLevel;
					break;
				}
			case CharacterEnum.JAILBREAK:
				{
					SaveService.Instance.playerData.jailBreakLevel = nextLevel;
					break;
				}
			default:
				{
					// For an unsupported character the level is not stored, yet progress has
					// already been reset, the event sent and the data saved, and true is returned.
					Debug.LogError (this.GetType () + "::SetCharacterSuperLevel() - Character is not currently supported: " + whichCharacter);
					break;
				}
			}
			SaveService.Instance.Save (false);
		}
		return hasLeveledUp;
	}

	#endregion // Character Level
	#region Collection Data

	public int GetCharacterEmojiRequirement (CharacterEnum whichCharacter, EmojiSubTypeEnum pose)
	{
		int characterLevel = GetCharacterLevel (whichCharacter);
		return GetCharacterEmojiRequirement (whichCharacter, pose, characterLevel);
	}

	/// <summary>
	/// Picks the tier by level, where -1 and 0 both use Tier1 and 4 or higher uses Tier5, then
	/// indexes that tier by the pose index. The pose index must be below the tier length, which is
	/// six in the defaults. Example: Gene at level 1 with pose index 2 needs 50. Unsupported
	/// characters get 0.
	/// </summary>
	public int GetCharacterEmojiRequirement (CharacterEnum whichCharacter, EmojiSubTypeEnum pose, int characterLevel)
	{
		int poseAsIndex = EmojiSubTypeEnumHelper.EnumToIndex (pose);

		switch (whichCharacter)
		{
		case CharacterEnum.HIFIVE:
			{
				switch (characterLevel)
				{
				case -1:
				case 0:
					{
						return m_characterData.HiFiveCollectionRequirementsTier1[poseAsIndex];
					}
					
				case 1:
					{
						return m_characterData.HiFiveCollectionRequirementsTier2[poseAsIndex];
					}
					
				case 2:
					{
						return m_characterData.HiFiveCollectionRequirementsTier3[poseAsIndex];
					}
					
				case 3:
					{
						return m_characterData.HiFiveCollectionRequirementsTier4[poseAsIndex];
					}
					
				case 4:
					{
						return m_characterData.HiFiveCollectionRequirementsTier5[poseAsIndex];
					}

				default:
					{
						return m_characterData.HiFiveCollectionRequirementsTier5[poseAsIndex];
					}
				}
			}
		case CharacterEnum.GENE:
			{
				switch (characterLevel)
				{
				case -1:
				case 0:
					{
						return m_characterData.GeneCollectionRequirementsTier1[poseAsIndex];
					}
					
				case 1:
					{
						return m_characterData.GeneCollectionRequirementsTier2[poseAsIndex];
					}
					
				case 2:
					{
						return m_characterData.GeneCollectionRequirementsTier3[poseAsIndex];
					}
					
				case 3:
					{
						return m_characterData.GeneCollectionRequirementsTier4[poseAsIndex];
					}
					
				case 4:
					{
						return m_characterData.GeneCollectionRequirementsTier5[poseAsIndex];
					}

				default:
					{
						return m_characterData.GeneCollectionRequirementsTier5[poseAsIndex];
					}
				}
			}
		case CharacterEnum.JAILBREAK:
			{
				switch (characterLevel)
				{
				case -1:
				case 0:
					{
						return m_characterData.JailBreakCollectionRequirementsTier1[poseAsIndex];
					}
					
				case 1:
					{
						return m_characterData.JailBreakCollectionRequirementsTier2[poseAsIndex];
					}
					
				case 2:
					{
						return m_characterData.JailBreakCollectionRequirementsTier3[poseAsIndex];
					}
					
				case 3:
					{
						return m_characterData.JailBreakCollectionRequirementsTier4[poseAsIndex];
					}
					
				case 4:
					{
						return m_characterData.JailBreakCollectionRequirementsTier5[poseAsIndex];
					}

				default:
					{
						return m_characterData.JailBreakCollectionRequirementsTier5[poseAsIndex];
					}
				}
			}
		default:
			{
				Debug.LogError (this.GetType () + "::GetCharacterSuperLevel() - Character is not currently supported: " + whichCharacter);
				return 0;
			}
		}
	}

	public int GetLocationEmojiRequirement (EmojiSubTypeEnum pose)
	{
		return GetLocationEmojiRequirement (SaveService.Instance.playerData.activeLocation, pose);
	}

	/// <summary>
	/// Location requirements ignore character level, and unsupported locations return 0 without
	/// logging. Example: Music at pose index 9 needs 200 in the defaults.
	/// </summary>
	public int GetLocationEmojiRequirement (EmojiLocationEnum whichLocation, EmojiSubTypeEnum pose)
	{
		switch (whichLocation)
		{
		case EmojiLocationEnum.Textopolis:
			{
				return m_characterData.TextopolisCollectionRequirements[EmojiSubTypeEnumHelper.EnumToIndex(pose)];
			}
		case EmojiLocationEnum.Animals:
			{
				return m_characterData.AnimalsCollectionRequirements[EmojiSubTypeEnumHelper.EnumToIndex(pose)];
			}
		case EmojiLocationEnum.Food:
			{
				return m_characterData.FoodCollectionRequirements[EmojiSubTypeEnumHelper.EnumToIndex(pose)];
			}
		case EmojiLocationEnum.Technology:
			{
				return m_characterData.TechnologyCollectionRequirements[EmojiSubTypeEnumHelper.EnumToIndex(pose)];
			}
		case EmojiLocationEnum.Music:
			{
				return m_characterData.MusicCollectionRequirements[EmojiSubTypeEnumHelper.EnumToIndex(pose)];
			}
		default:
			{
				return 0;
			}
		}
	}

	#endregion // Collection Data

	/// <summary>
	/// HiFive is always unlocked. Gene and JailBreak count as unlocked once their saved level is 0
	/// or more, so -1 marks them locked; any other value logs an error and returns false.
	/// </summary>
	public bool IsCharacterUnlocked (CharacterEnum whichOne)
	{
		switch (whichOne)
		{
		case CharacterEnum.HIFIVE:
			{
				return true;
			}
		case CharacterEnum.GENE:
			{
				if (GetCharacterLevel (CharacterEnum.GENE) < 0)
				{
					return false;
				}
				return true;
			}
		case CharacterEnum.JAILBREAK:
			{
				if (GetCharacterLevel (CharacterEnum.JAILBREAK) < 0)
				{
					return false;
				}
				return true;
			}

		}

		Debug.LogError (this.GetType () + "::IsCharacterUnlocked() - character is not supported - " + whichOne);
		return false;
	}
}
