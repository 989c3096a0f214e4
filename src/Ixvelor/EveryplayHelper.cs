/*
 * Starts an Everyplay recording on Start unless one is already running.
 */
namespace Ixvelor
{
	public class EveryplayHelper : Singleton<EveryplayHelper>
	{
		public void Start()
		{
			if (!Everyplay.IsRecording())
				Everyplay.StartRecording();
		}
	}
}
