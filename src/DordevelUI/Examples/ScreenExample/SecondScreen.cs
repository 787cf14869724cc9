/*
 * Example screen that shows again after a return, opens ThirdScreen with no Show arguments and the
 * string "ExampleScene2", and routes GoBack to OnBackPressed.
 */
namespace Dordevel.UI
{
    //Просто пример дополнительного окна
    public class SecondScreen : AbstractScreen
    {
        public override void Show(object[] args)
        {
            base.Show(args);
        }

        public override void Hide(System.Action onHideCallback)
        {
            base.Hide(onHideCallback);
        }

        public override void Return()
        {
            base.Return();
            Show(null);
        }

        public void GoToNext()
        {
            ScreenController.Show<ThirdScreen>(null, "ExampleScene2");
        }

        public void GoBack()
        {
            OnBackPressed();
        }
    }
}
