using UnityEngine;


namespace LanroNix.DraperClient
{
	public class AdImage
	{
		private WWW www;
		private Texture2D texture;

		public AdImage()
		{		
		}


		public WWW Load(string asset)
		{
			www = new WWW(asset);
			return www;
		}

		/// <summary>
		/// The texture is cached on first access, so Release-time Destroy calls act on the same
		/// object.
		/// </summary>
		public Texture2D GetTexture()
		{
			if (null == texture)
			{				
				texture = www.texture;
			}

			return texture;
		}

		public bool IsLoaded()
		{
			// Counts as loaded only when a request exists and has finished without an error.
			return (null != www) && string.IsNullOrEmpty(www.error);
		}
	}
}
