namespace LanroNix.DraperClient
{
	/// <summary>
	/// Called once when a shown ad is dismissed: true when the player tapped through it.
	/// </summary>
	public delegate void ShowCompletedDelegate(bool wasClicked);

	/// <summary>
	/// One ad made by a provider; IsLoaded turns true once its content is ready to show.
	/// </summary>
	public interface IAd
	{
		void Show(ShowCompletedDelegate showCompleted);

		bool IsLoaded { get; }

		bool HasReward { get; }
	}
}
