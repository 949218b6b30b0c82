using System;

namespace LanroNix.DraperClient
{
	/// <summary>
	/// A provider that sets up its SDK once before its first ad; onInitialized may be null.
	/// </summary>
	public interface IInitialize
	{
		void Initialize(Action onInitialized);
	}
}
