/*
 * Outcome of a loading step: whether it succeeded, plus a message, both fixed at construction.
 */
namespace Prinelix.Terrain
{
    public class LoadingResult
    {
        public readonly bool Succeeded;
        public readonly string Message;

        public LoadingResult(bool succeeded, string message)
        {
            Succeeded = succeeded;
            Message = message;
        }
    }
}
