namespace Prinelix.Crafting
{
    // An action offered for the looked-at object: the input it needs, what it does, and the doing.
    public interface IGameAction
    {
        string PlayerActionRequiredDescription { get; }
        string ResultingActionDescription { get; }
        void DoAction(IBase obj);
    }
}
