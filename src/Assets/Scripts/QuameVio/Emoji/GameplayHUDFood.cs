/*
 * Food-mode HUD that uses GameplayHUDCommon's timer, super meter and frenzy behavior unchanged.
 */
using UnityEngine;

namespace QuameVio.Emoji
{
	public class GameplayHUDFood : GameplayHUDCommon 
	{
	}
}
