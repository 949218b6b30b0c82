// Stands in for LeanTween's LeanTweenType: the ease curves the game names.
public enum LeanTweenType
{
    linear,
    easeOutCubic
}
