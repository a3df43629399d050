namespace Prinelix.Terrain
{
    // Owns imposters: tells them when its set of them has been built and when it is torn down.
    public interface IImposterController
    {
        event EmptyEventHandler ActivateImposter;
        event EmptyEventHandler DeactivateImposter;
    }
}
