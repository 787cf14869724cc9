/*
 * Tracks the shown screens as a history stack. Panels are shown alongside the others and kept out
 * of the history; popups are pushed on top of the current screen. A full screen waits for the
 * current one to hide, through the Hide callback, and loads its scene when no instance is found.
 * GoBack pops the top entry and returns to the one below, finding it again by type or reloading
 * its scene. FindScreen runs Init once on each new screen instance, inactive ones included, before
 * it can be shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Dordevel.UI
{
    public static class ScreenController
    {
        /// <summary>
        /// Type and SceneName let an entry be found again after a scene load has destroyed its
        /// Screen.
        /// </summary>
        private class HistoryEntry
        {
            public Type Type;
            public string SceneName;
            public AbstractScreen Screen;
        }

        private static readonly List<HistoryEntry> _history = new List<HistoryEntry>();
        /// <summary>
        /// Panels shown since the last screen change; HidePanels hides and forgets them on every
        /// change or GoBack.
        /// </summary>
        private static readonly List<AbstractScreen> _panels = new List<AbstractScreen>();
        /// <summary>
        /// Instances that have already had Init; destroyed ones are dropped on each search.
        /// </summary>
        private static readonly HashSet<AbstractScreen> _initialized = new HashSet<AbstractScreen>();

        private static HistoryEntry Current
        {
            get { return _history.Count > 0 ? _history[_history.Count - 1] : null; }
        }

        public static void Show<T>(object[] args = null, string sceneName = null)
        {
            var screen = FindScreen(typeof(T));
            // With no instance and no scene to load it from, nothing is shown.
            if (screen == null && sceneName == null)
            {
                Debug.Log("ScreenController: screen " + typeof(T).Name + " not found");
                return;
            }

            if (screen != null && screen.IsPanel())
            {
                // A panel is not pushed, so GoBack and OnBackPressed never reach it.
                if (!_panels.Contains(screen)) _panels.Add(screen);
                screen.Show(args);
                return;
            }

            if (screen != null && screen.IsPopup())
            {
                // A popup is pushed without hiding the screen below it.
                Push(screen);
                screen.Show(args);
                return;
            }

            // A full screen is shown only from the Hide callback of the current one. When no
            // instance exists, the search is repeated after the scene finishes loading.
            Action showNext = () =>
            {
                if (screen == null)
                {
                    LoadScene(sceneName, () =>
                    {
                        screen = FindScreen(typeof(T));
                        Push(screen);
                        screen.Show(args);
                    });
                    return;
                }
                Push(screen);
                screen.Show(args);
            };

            HideCurrent(showNext);
        }

        public static void Init<T>()
        {
            // Called only for its side effect: every screen not yet initialized in the loaded
            // scenes gets Init.
            FindScreen(typeof(T));
        }

        public static void GoBack()
        {
            var top = Current;
            // The last full screen is never popped. History [A] does nothing, [A, B] returns to A,
            // and a lone popup [P] is closed.
            if (top == null || (_history.Count < 2 && (top.Screen == null || !top.Screen.IsPopup()))) return;
            _history.RemoveAt(_history.Count - 1);

            if (top.Screen != null && top.Screen.IsPopup())
            {
                // The screen below a popup stayed shown, so no return callback is needed.
                top.Screen.Hide(null);
                return;
            }

            var previous = Current;
            Action returnBack = () =>
            {
                // A screen destroyed by a scene load compares equal to null, so it is searched for
                // again by type.
                if (previous.Screen == null)
                {
                    previous.Screen = FindScreen(previous.Type);
                }
                if (previous.Screen == null)
                {
                    LoadScene(previous.SceneName, () =>
                    {
                        previous.Screen = FindScreen(previous.Type);
                        previous.Screen.Return();
                    });
                    return;
                }
                previous.Screen.Return();
            };

            HidePanels();
            if (top.Screen != null)
            {
                top.Screen.Hide(returnBack);
            }
            else
            {
                returnBack();
            }
        }

        //Кнопка Back устройства: обработчик текущего окна
        public static void OnBackPressed()
        {
            if (Current != null && Current.Screen != null)
            {
                Current.Screen.OnBackPressed();
            }
        }

        private static void HideCurrent(Action onHide)
        {
            // Every popup above the current screen is hidden and popped first, then the panels,
            // then the screen itself.
            while (Current != null && Current.Screen != null && Current.Screen.IsPopup())
            {
                Current.Screen.Hide(null);
                _history.RemoveAt(_history.Count - 1);
            }

            HidePanels();

            if (Current != null && Current.Screen != null)
            {
                Current.Screen.Hide(onHide);
            }
            else
            {
                onHide();
            }
        }

        private static void HidePanels()
        {
            foreach (var panel in _panels)
            {
                if (panel != null) panel.Hide(null);
            }
            _panels.Clear();
        }

        //Сцена загружается не сразу: экран ищем, когда она загрузилась
        private static void LoadScene(string sceneName, Action onLoaded)
        {
            UnityAction<Scene, LoadSceneMode> handler = null;
            handler = (scene, mode) =>
            {
                // The handler removes itself, so it runs once, for the next scene loaded.
                SceneManager.sceneLoaded -= handler;
                onLoaded();
            };
            SceneManager.sceneLoaded += handler;
            SceneManager.LoadScene(sceneName);
        }

        private static void Push(AbstractScreen screen)
        {
            _history.Add(new HistoryEntry { Type = screen.GetType(), SceneName = screen.GetSceneName(), Screen = screen });
        }

        private static AbstractScreen FindScreen(Type type)
        {
            AbstractScreen found = null;
            // Destroyed screens compare equal to null in Unity and are dropped, so the set holds
            // only live instances.
            _initialized.RemoveWhere(s => s == null);
            foreach (var screen in UnityEngine.Object.FindObjectsOfType<AbstractScreen>(true))
            {
                if (_initialized.Add(screen))
                {
                    screen.Init();
                }
                // The first instance of the type is returned, but the loop still initializes every
                // screen it meets.
                if (found == null && screen.GetType() == type)
                {
                    found = screen;
                }
            }
            return found;
        }
    }
}
