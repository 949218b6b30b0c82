namespace LanroNix.DraperClient
{
	/// <summary>
	/// An in-app store page for an advertised product; ads try it before falling back to the action URL.
	/// </summary>
	public interface IAppStoreView
	{
		void LoadProduct(string itemIdentifier);

		bool ShowProduct();

		bool IsProductLoaded();
	}
}
