/*
 * Base screen whose IsPopup returns true, marking subclasses as popups.
 */
namespace Dordevel.UI
{
    public abstract class AbstractPopup : AbstractScreen
    {
        public override bool IsPopup()
        {
            return true;
        }
    }
}
