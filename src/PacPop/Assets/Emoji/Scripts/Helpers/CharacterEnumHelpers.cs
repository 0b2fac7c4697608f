/*
 * Lists the three playable characters and maps each to its bubble color: HiFive red, Gene yellow
 * and JailBreak blue. Any other value is logged as an error and treated as red.
 */
using UnityEngine;

using QuameVio.BubbleShooter;

public static class CharacterEnumHelpers
{
	public static CharacterEnum[] AllActiveCharacters = new CharacterEnum[]
	{
		CharacterEnum.HIFIVE,
		CharacterEnum.GENE,
		CharacterEnum.JAILBREAK
	};

	public static BubbleColorMask GetCharacterColor (CharacterEnum whichCharacter)
	{
		switch (whichCharacter)
		{
		case CharacterEnum.HIFIVE:
			{
				return BubbleColorMask.red;
			}

		case CharacterEnum.GENE:
			{
				return BubbleColorMask.yellow;
			}

		case CharacterEnum.JAILBREAK:
			{
				return BubbleColorMask.blue;
			}

		default:
			{
				Debug.LogError("Character type is not supported. - " + whichCharacter);
				return BubbleColorMask.red;
			}
		}
	}
}
