/// <summary>
/// Adds nothing to ElementAnimator; hangar popups attach it as their animator.
/// </summary>
public class BasePopup : ElementAnimator
{
}
