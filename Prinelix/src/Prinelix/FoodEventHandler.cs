namespace Prinelix
{
    /// <summary>
    /// Provides a wrapper for the food event handler.
    /// </summary>
    public delegate void FoodEventHandler(InteractiveObject_FOOD food);
}
