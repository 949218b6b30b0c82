/// <summary>
/// The home menu's promotion button; its button's click is wired to HandleClick.
/// </summary>
public class HomePromotionButton : PromotionButton<Promotion>
{
}
