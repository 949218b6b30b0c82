/*
 * Shows or hides the button object and, while visible, sets its CanvasGroup alpha to full or the
 * dimmed inactive value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstellationButton : MonoBehaviour
{
	[SerializeField][Range(0f, 1f)]
	private float inactiveButtonAlpha;

	[SerializeField]
	private CanvasGroup canvasGroup;

	public void UpdateButtonState(bool visible, bool active)
	{
		base.gameObject.SetActive(visible);

		// A hidden button keeps whatever alpha it last had.
		if (visible)
		{
			canvasGroup.alpha = active ? 1f : inactiveButtonAlpha;
		}
	}
}
