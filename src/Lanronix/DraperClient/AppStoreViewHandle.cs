/*
 * Wraps a store view pointer in a SafeHandle whose methods pass the handle itself to static
 * helpers, which in this code do nothing or return false.
 */
using System;
using System.Runtime.InteropServices;

namespace LanroNix.DraperClient
{
	public class AppStoreViewHandle : SafeHandle
	{
		/// <summary>
		/// Starts with a zero pointer that it owns, so the handle stays invalid until a pointer is
		/// stored.
		/// </summary>
		public AppStoreViewHandle() : base(IntPtr.Zero, true)
		{			
		}		

		#region Native Method
		
		private static void DraperAppStoreViewLoadProduct(AppStoreViewHandle appStoreViewPtr, string itemIdentifier)
	{
	}
		
		private static bool DraperAppStoreViewShowProduct(AppStoreViewHandle appStoreViewPtr)
	{
			return false; 
	}
		
		private static bool DraperAppStoreViewIsProductLoaded(AppStoreViewHandle appStoreViewPtr)
	{
			return false; 
	}

		private static void DraperAppStoreViewRelease(AppStoreViewHandle appStoreViewPtr)
	{
	}

		#endregion

		#region SafeHandle overrides

		public override bool IsInvalid
		{
			get { return handle == IntPtr.Zero || IsClosed; }
		}

		/// <summary>
		/// SafeHandle calls this only for a valid handle, so a handle left at zero never reaches
		/// DraperAppStoreViewRelease.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			DraperAppStoreViewRelease(this);
			return true;
		}

		#endregion

		public void LoadProduct(string itemIdentifier)
		{
			DraperAppStoreViewLoadProduct(this, itemIdentifier);
		}

		public bool ShowProduct()
		{
			return DraperAppStoreViewShowProduct(this);
		}

		public bool IsProductLoaded()
		{
			return DraperAppStoreViewIsProductLoaded(this);
		}
	}
}
