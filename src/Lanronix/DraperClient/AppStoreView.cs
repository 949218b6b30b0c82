/*
 * Forwards store product calls to an AppStoreViewHandle. As shown, the handle factory returns
 * null, so LoadProduct does nothing and ShowProduct and IsProductLoaded return false. The ad
 * providers then fall back to opening the ad's URL.
 */
namespace LanroNix.DraperClient
{
	public class AppStoreView : IAppStoreView 
	{
		private AppStoreViewHandle handle;	

		public AppStoreView()
		{			
			handle = DraperAppStoreViewCreate();
		}		

		private static AppStoreViewHandle DraperAppStoreViewCreate()
	{
			return null; 
	}

		public void LoadProduct(string itemIdentifier)
		{			
			if (null != handle)
			{
				handle.LoadProduct(itemIdentifier);
			}
			else
			{
			}
		}

		public bool ShowProduct()
		{			
			if (null != handle)
			{
				return handle.ShowProduct();
			}
			return false;			
		}

		public bool IsProductLoaded()
		{
			if (null != handle)
			{
				return handle.IsProductLoaded();
			}
			return false;
		}
	}
}
