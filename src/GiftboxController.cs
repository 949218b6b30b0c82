/*
 * Builds a giftbox widget under this transform and drives its animations, plus an optional reward
 * moment, from GiftboxState values. LoadContent instantiates the prefab, moves it and all its
 * children to this object's layer and the configured sprite sorting, loads the reward moment and
 * settles on IdleClosed. SetState records the state but plays nothing until a widget exists.
 */
using UnityEngine;

public class GiftboxController : MonoBehaviour {
    private const float OpenAnimRevealTime = 2f;

    [SerializeField] private RewardMoment rewardMoment = null;
    [SerializeField] private GameObject giftboxPrefab = null;
    [SerializeField] private string animSortingLayerName = null;
    [SerializeField] private int animSortingOrder = 0;
    [SerializeField] private GiftboxState initialState = GiftboxState.InActive;

    private GiftboxWidget giftbox = null;
    private GiftboxState currentState;

    private void Start() {
        // InActive skips loading entirely. Any other initial state is applied after LoadContent
        // has set IdleClosed, so it replaces that idle state.
        if(initialState != GiftboxState.InActive) {
            LoadContent();
            SetState(initialState);
        }
    }

    public void SetState(GiftboxState state) {
        currentState = state;
        if (giftbox == null) {
            return;
        }
        
        switch (currentState) {
            case GiftboxState.ReadyToCollect:
                giftbox.PlayReady();
                break;
            case GiftboxState.IdleClosed:
                giftbox.PlayIdle();
                break;
            case GiftboxState.OpenBox:
                giftbox.PlayOpen();
                if(rewardMoment != null) {
                    // The reward moment's open animation is scheduled OpenAnimRevealTime seconds
                    // (2) after the box starts opening.
                    this.DelayAction(OpenAnimRevealTime, rewardMoment.PlayOpenAnim);
                }
                break;
            case GiftboxState.Remove:
                giftbox.StopParticles();
                if(rewardMoment != null) {
                    rewardMoment.StopParticles();
                }
                break;
        }
    }

    public void LoadContent() {
        if(giftboxPrefab != null) {
            GameObject giftboxInstance = UIUtils.InstantiatePrefab(giftboxPrefab, transform);
            if(giftboxInstance != null) {
                giftboxInstance.layer = gameObject.layer;
                giftboxInstance.transform.localScale = Vector3.one;
                
                // Passing true includes inactive children as well as the root, so every object in
                // the instance gets the layer.
                Transform[] childTransforms = giftboxInstance.GetComponentsInChildren<Transform>(true);
                foreach (Transform childTransform in childTransforms) {
                    childTransform.gameObject.layer = gameObject.layer;
                }
                
                UIUtils.SetSpriteRenderLayerOnChildren(giftboxInstance, animSortingLayerName, animSortingOrder, true);
                
                giftbox = giftboxInstance.GetComponent<GiftboxWidget>();
            }
        }
        if(rewardMoment != null) {
            rewardMoment.LoadRewardMoment();
        }

        SetState(GiftboxState.IdleClosed);
    }

}
