/// <summary>
/// Names the states of a gift box, from InActive to Remove.
/// </summary>
public enum GiftboxState
{
    InActive,
    IdleClosed,
    ReadyToCollect,
    OpenBox,
    Remove
}
