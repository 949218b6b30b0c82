 /*
  * Shows a badge object when any LiveHubBadgeChecker on the same GameObject reports one. Awake
  * collects the checkers, subscribes RefreshBadge to each checker's OnBadgeUpdate and refreshes
  * once. OnDestroy removes those subscriptions, and OnEnable refreshes again.
  */
 using UnityEngine;
 
 	public class LiveHubBadgeController : MonoBehaviour
 	{
		#region Properties 
		[SerializeField] private GameObject badge;
		private LiveHubBadgeChecker[] checkers;
 
		#endregion
 
 		void Awake()
 		{
			this.checkers =
				this.gameObject.GetComponents<LiveHubBadgeChecker>();
 
			if (this.checkers != null)
 			{
				for (int i = 0; i < this.checkers.Length; i++)
 				{
					LiveHubBadgeChecker checker = this.checkers[i];
					checker.OnBadgeUpdate += this.RefreshBadge;
 				}
 			}

			this.RefreshBadge ();
 		}
 		
		void OnDestroy ()
 		{
			if (this.checkers != null)
 			{
				for (int i = 0; i < this.checkers.Length; i++)
 				{
					LiveHubBadgeChecker checker = this.checkers[i];
					checker.OnBadgeUpdate -= this.RefreshBadge;
 				}
 			}
 		}
 
		private void OnEnable()
 		{
			this.RefreshBadge ();
 		}
 
		/// <summary>
		/// Hides the badge first, then shows it at the first checker whose CheckBadge returns true
		/// and stops asking the rest. With no checkers the badge stays hidden.
		/// </summary>
		private void RefreshBadge()
 		{
			this.badge.SetActive (false);
 
			if (this.checkers == null)
 			{
 				return;
 			}
 
			for (int i = 0; i < this.checkers.Length; i++)
 			{
				LiveHubBadgeChecker checker = this.checkers[i];
 
				if (checker.CheckBadge())
 				{
					this.badge.SetActive (true);
 					break;
 				}
 			}
 		}
 
 	}
