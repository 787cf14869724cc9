/*
 * Contract for screens that show with optional arguments, hide with a callback and report their
 * kind.
 */
using System;

namespace Dordevel.UI
{
    public interface IScreen
    {
        void Init();
        void Show(object[] args = null);
        void Return();
        void Hide(Action onHideCallback);
        void OnBackPressed();
        bool IsPopup();
        bool IsPanel();
    }
}
