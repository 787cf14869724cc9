/*
 * Keeps an ordered array of windows and closes them by position or priority. Init must run first
 * so each window receives this controller. Later array entries count as most recent, so CloseLast
 * hides the active window with the highest index.
 */
using UnityEngine;
using System.Linq;
using System;

public class WindowController : MonoBehaviour
{
    public Window[] windows;

    public void Init()
    {
        foreach (Window win in windows)
        {
            win.Init(this);
        }
    }

    public bool HasActive()
    {
        foreach (Window window in windows)
            if (window.Active)
                return true;

        return false;
    }

    public bool CloseLast()
    {
        for (int i = windows.Length - 1; i >= 0; i--)
        {
            if (windows[i].Active)
            {
                windows[i].Hide();
                return true;
            }
        }
        return false;
    }

    public void CloseAll()
    {
        foreach (Window win in windows)
        {
            if (win.Active)
                win.Hide();
        }
    }

    /// <summary>
    /// Hides every active window whose priority is at least the given value.
    /// </summary>
    public void ClosePriority(int Priority)
    {
        foreach (Window win in windows)
        {
            if ((win.Active) && (Priority <= win.Priority))
                win.Hide();
        }
    }

    public bool CloseLastPriority()
    {
        // 101 marks "none found", so a window with priority 101 or more is never picked. With
        // active priorities 3 and 5, every active window with priority 3 is hidden.
        int minPriority = 101;
        for (int i = windows.Length - 1; i >= 0; i--)
        {
            if ((windows[i].Active) && (windows[i].Priority < minPriority))
                minPriority = windows[i].Priority;
        }

        if (minPriority == 101)
            return false;

        for (int i = windows.Length - 1; i >= 0; i--)
        {
            if ((windows[i].Active) && (windows[i].Priority == minPriority))
                windows[i].Hide();
        }
        return true;
    }

    /// <summary>
    /// Ищет окно по типу, если такого окона в контроллере нет - возвращает Null
    /// </summary>
    public Window GetWindowOfType(Type type)
    {
        return windows.FirstOrDefault(window => window.GetType() == type);
    }
}
