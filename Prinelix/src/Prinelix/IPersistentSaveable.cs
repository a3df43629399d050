namespace Prinelix
{
    // A scene-wide object saved in the save file under its type name (see SaveManager, LevelLoader).
    public interface IPersistentSaveable : ISaveable
    {
    }
}
