/*
 * Base screen whose IsPanel returns true, marking subclasses as panels.
 */
namespace Dordevel.UI
{
    public abstract class AbstractPanel : AbstractScreen
    {
        public override bool IsPanel()
        {
            return true;
        }
    }
}
