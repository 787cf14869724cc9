using UnityEngine;

namespace Dordevel.UI
{
    //Просто пример дополнительного окна
    public class ThirdScreen : AbstractScreen
    {
        //Функция Show также может принимать аргументы, которые можно задавать непосредственно при ее вызове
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
            // Passes one string argument; ForthScreen.Show casts args[0] to a string and logs it.
            ScreenController.Show<ForthScreen>(new object[] { "This is argument!" }, null);
        }

        public void GoBack()
        {
            OnBackPressed();
        }
    }
}
