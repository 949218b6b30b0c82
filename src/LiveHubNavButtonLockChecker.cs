/*
 * Base for components that decide whether a nav button is locked.
 */
using UnityEngine;
using Bejeweled;
using Bejeweled.Platform;

public abstract class LiveHubNavButtonLockChecker : MonoBehaviour
{
	#region Methods

	abstract public bool IsLocked();

	#endregion
}
