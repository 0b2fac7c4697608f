/*
 * Binds the base editor's level-data hooks to one type T: a new level is a fresh T, and saving and
 * loading go through LocalLevelLoader typed as T.
 */
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.LevelEditor;

namespace QuameVio.Snuggle
{
    // A level editor whose level data is a T: it creates, saves and loads T files.
    public class GenericLevelEditor<T> : LevelEditor where T : class, ILevelData, new()
    {
        protected T levelData
        {
            // The editor's current data, read through GetLevelData<T>.
            get { return GetLevelData<T>(); }
        }

        protected override ILevelData InitializeLevelData()
        {
            return new T();
        }

        protected override void SaveLevelDataToFile(string fileName)
        {
            LocalLevelLoader.Save<T>(fileName, levelData, levelDataDirectoryPath);
        }

        protected override ILevelData LoadLevelDataFromFile(string fileNameWithoutExt, string resourcesLoadPath)
        {
            return LocalLevelLoader.LoadFromResources<T>(fileNameWithoutExt, resourcesLoadPath);
        }

        public override bool Load(ILevelData newLevelData)
        {
            // Data that is not a T becomes null through as, so the typed overload receives null.
            return Load(newLevelData as T);
        }

        public virtual bool Load(T newLevelData)
        {
            // base. calls LevelEditor's Load directly; a plain Load call here would pick the
            // override above and loop.
            return base.Load(newLevelData);
        }
    }
}
