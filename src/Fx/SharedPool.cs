using PathologicalGames;

namespace Fx
{
    /// <summary>
    /// A holder for the "SharedPool" view with no setup step. Pool looks up the PoolManager pool of
    /// the same name on each read.
    /// </summary>
    public class SharedPool : AbstractHolder<SharedPool>
    {
		protected override void OnSetupDone()
		{
			
		}

	    protected override string ViewName {
		    get { return "SharedPool"; }
	    }

	    public SpawnPool Pool
	    {
		    get{ return PoolManager.Pools["SharedPool"];}
	    }
	}
}
