/*
 * Example screen that logs its first Show argument as a string, or a fixed message when it gets
 * none, and navigates back or to MainMenuScreen through ScreenController.
 */
using UnityEngine;


namespace Dordevel.UI
{
    //Просто пример допольнительного окна
    public class ForthScreen : AbstractScreen
    {
        public override void Show(object[] args)
        {
            base.Show(args);
            if (args != null)
            {
                Debug.Log("ForthScreen says: " + (string) args[0]);
            }
            else
            {
                Debug.Log("ForthScreen says nothing!");
            }
        }

        public override void Return()
        {
            base.Return();
            // Calls Show(null) after base.Return, so returning to this screen logs the no-argument
            // message.
            Show(null);
        }

        public void GoToNext()
        {
            ScreenController.Show<MainMenuScreen>(null, "ExampleScene");
        }

        public void GoBack()
        {
            OnBackPressed();
        }
    }
}
