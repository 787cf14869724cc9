namespace Dordevel.UI
{
    //Просто пример панели элемента
    public class SuperButton : AbstractPanel
    {
        /// <summary>
        /// This panel adds no behaviour of its own to the base Show.
        /// </summary>
        public override void Show(object[] args)
        {
            base.Show(args);
        }
    }
}
