using Bejeweled.Content;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A cell of the level info dialog: a goal's icon and count, or a limit's value.</summary>
public class LimitCell : MonoBehaviour
{
    public Image Icon;
    public Text CountText;

    public void SetGoalItem(GoalItem goal)
    {
        Icon.sprite = goal.Icon;
        CountText.text = goal.Count.ToString();
    }

    public void SetLimitItem(LimitItem item)
    {
        CountText.text = item.Limit.Value.ToString();
    }
}
