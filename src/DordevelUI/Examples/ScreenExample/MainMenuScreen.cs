/*
 * Example main-menu screen that also shows the SuperButton panel each time it is shown. On request
 * it opens SecondScreen or PopupExample, and on back it quits the application.
 */
using UnityEngine;

namespace Dordevel.UI
{
    //Просто пример окна главного макет
    public class MainMenuScreen : AbstractScreen
    {
        public override void Show(object[] args)
        {
            base.Show(args);
            ScreenController.Show<SuperButton>(null, null);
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

        public override void OnBackPressed()
        {
            // Replaces the base ScreenController.GoBack call, so a back press on this screen ends
            // the application.
            Application.Quit();
        }
        
        public void GoToNext()
        {
            ScreenController.Show<SecondScreen>(null, null);
        }

        public void ShowPopup()
        {
            ScreenController.Show<PopupExample>(null, null);
        }
    }
}
