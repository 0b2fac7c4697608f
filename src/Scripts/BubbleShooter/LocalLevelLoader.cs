/*
 * Saves level data as JSON text and loads it back, using the Full Inspector JSON.NET serializer.
 * Save writes to a directory under Application.dataPath or to a full path. Loading reads either a
 * Resources text asset or a file on disk. Both loaders return null for the missing-input cases
 * they check.
 */
using System.IO;
using FullInspector;
using UnityEngine;
using Object = UnityEngine.Object;

namespace QuameVio.BubbleShooter
{
	public class LocalLevelLoader
	{
		public static void Save<T>(string fileNameWithExt, T levelData, string saveDirectoryPath, bool isFullPath = false)
		{
			// A relative path is appended to dataPath by plain concatenation with no separator.
			// For example, "/Levels" gives dataPath + "/Levels", while "Levels" would give a
			// folder name glued onto "Assets".
			string directory = isFullPath ? saveDirectoryPath : Application.dataPath + saveDirectoryPath;
			// CreateDirectory does nothing when the directory already exists, so repeated saves
			// are fine, and an existing file of the same name is overwritten.
			Directory.CreateDirectory(directory);
			File.WriteAllText(Path.Combine(directory, fileNameWithExt), SerializationHelpers.SerializeToContent<T, JsonNetSerializer>(levelData));
		}

	    public static T LoadFromResources<T>(string fileNameNoExt, string resourcesLoadPath) where T : class
	    {
	        // The load path is concatenated with the file name, so resourcesLoadPath must end with
	        // a slash, as "PlaceholderLevelData/" does.
	        TextAsset jsonFile = Resources.Load<TextAsset>(resourcesLoadPath + fileNameNoExt);

            if (jsonFile == null)
            {
                return null;
            }

            //deserialize the assets
            T result = SerializationHelpers.DeserializeFromContent<T, JsonNetSerializer>(jsonFile.text);

            // The text asset is unloaded once its text has been deserialized, since only the
            // result is kept.
            Resources.UnloadAsset(jsonFile);
            jsonFile = null;

	        return result;
	    }

		public static T LoadFromFile<T>(string fullPathWithFileName) where T : class
		{
			// Only a null or empty path returns null here; a path to a missing file makes
			// File.ReadAllText throw.
			if (string.IsNullOrEmpty(fullPathWithFileName))
            {
				return null;
            }

		    string jsonFile = File.ReadAllText(fullPathWithFileName);

		    // An empty file returns null instead of being passed to the deserializer.
		    if (string.IsNullOrEmpty(jsonFile))
		    {
		        return null;
		    }

            T result = SerializationHelpers.DeserializeFromContent<T, JsonNetSerializer>(jsonFile);
                            
			return result;
	    }

	}
}
