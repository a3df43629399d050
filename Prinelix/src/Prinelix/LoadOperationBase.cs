/*
 * Base for polled loads: DoUpdate returns whether more updates are wanted, and IsDone reports
 * completion.
 */
namespace Prinelix;

public abstract class LoadOperationBase
{
	protected LoadOperationBase()
	{
	}

	public abstract bool DoUpdate();

	public abstract bool IsDone();
}
