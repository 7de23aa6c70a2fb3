namespace View.PauseViewBahaviour
{
	/// <summary>
	/// What the pause view's Levels and Restart buttons do in the current game.
	/// </summary>
	public interface IPauseViewBehaviour
	{
		void OpenLevelsView();
		void Restart();
	}
}
