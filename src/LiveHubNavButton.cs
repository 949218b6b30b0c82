/*
 * Navigation button for one LiveHub page. Initialize stores the hub and the page index and allows
 * clicks. OnClick sends the hub to that page and tells the Hud FUE helper to deactivate for the
 * same index, unless SetActiveNavigation(false) has blocked clicks. SetAsActiveNav drives the
 * animator's "NavActive" bool.
 */
using UnityEngine;
using Bejeweled;
using Bejeweled.Platform;
using Bejeweled.Notifications;
 
public class LiveHubNavButton : MonoBehaviour 
{
    #region Properties 
    [SerializeField] private Animator animator;
    [SerializeField] private FUETrigger[] fueTriggers;

    private int pageIndex;
    private LiveHub liveHub;
    private bool isActiveNav;
    private bool canClick;
    private Bejeweled.FUE.IFUEController fueController;

	#endregion

	/// <summary>
	/// Must run before OnClick, because liveHub is only set here.
	/// </summary>
	public void Initialize(LiveHub liveHub, int index)
	{
		this.canClick = true;
		this.liveHub = liveHub;
		this.pageIndex = index;
		this.fueController = new Bejeweled.FUE.FUEController (null);
	}

	public void OnClick()
    {
        if (this.canClick) 
        {
		
            this.liveHub.GotoPage (this.pageIndex, false);
		
			Hud.Instance.fueHelper.DeactivateLiveHub (pageIndex);
       }
    }
    
    public void SetAsActiveNav(bool active)
    {   
        // Only a change of state reaches the animator. If the animator is not initialized yet, the
        // new state is stored but the bool is not written.
        if (this.isActiveNav != active)
        {
            this.isActiveNav = active;
            
            if (this.animator.isInitialized)
            {
                this.animator.SetBool ("NavActive", this.isActiveNav);
            }
        }
    }

    public void SetActiveNavigation(bool active)
    {
        this.canClick = active;
    }
}
