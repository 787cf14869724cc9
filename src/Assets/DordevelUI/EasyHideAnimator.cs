/// <summary>
/// An ElementAnimator with no members of its own.
/// </summary>
public class EasyHideAnimator : ElementAnimator
{
}
