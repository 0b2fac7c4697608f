/*
 * Swaps the base editor's placeholder level data for LevelData_mc: it creates that type, names its
 * Resources folder and saves it as that type.
 */
using Spin.DataAccess;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class LevelEditor_mc : LevelEditor
    {
        protected override ILevelData InitializeLevelData(){
			return new LevelData_mc ();
		}
        protected override string resourcesLoadPath
        {
            get
            {
                // TestLevel also hands this folder to the game.
                return "PlaceholderLevelData_mc/";
            }
        }

        protected override void SaveLevelDataToFile(string fileName)
        {
            var l = GetLevelData<LevelData_mc>();
            LocalLevelLoader.Save<LevelData_mc>(fileName, l, levelDataDirectoryPath);
        }
    }


}
