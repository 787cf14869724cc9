/*
 * Example popup whose Close goes back through ScreenController and whose GoNext opens
 * SecondScreen; Show and Hide only forward to AbstractPopup.
 */
namespace Dordevel.UI
{
    //Просто пример окна попапа
    public class PopupExample : AbstractPopup
    {
        public override void Show(object[] args)
        {
            base.Show(args);
        }

        public override void Hide(System.Action onHideCallback)
        {
            base.Hide(onHideCallback);
        }

        public void Close()
        {
            ScreenController.GoBack();
        }

        public void GoNext()
        {
            ScreenController.Show<SecondScreen>(null, null);
        }
    }
}
