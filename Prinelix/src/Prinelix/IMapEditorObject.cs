namespace Prinelix
{
    /// <summary>
    /// Provides an easy way for managing an editable map via interface.
    /// </summary>
    public interface IMapEditorObject
    {
        /// <summary>
        /// Called after a custom map has loaded so the object can set itself up.
        /// </summary>
        void OnCustomMapLoaded();
    }
}
