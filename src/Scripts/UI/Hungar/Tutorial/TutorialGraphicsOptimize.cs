/*
 * Tutorial popup that offers to lower graphics settings when the frame rate is low, then lowers
 * them step by step. Init creates a separate FPSChecker object whose average FPS decides whether
 * the popup shows and when lowering stops. Action replaces the prompt with an animated
 * "optimizing" line and starts two coroutines. One cycles the dots. The other reads the saved
 * quality levels and lowers one setting at a time through QualityWindow.SetSettingStatic, waiting
 * a second and re-measuring after each change. The popup hides itself once FPS reaches 25 or
 * nothing is left to lower.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialGraphicsOptimize : ElementAnimator
{
    public Text MessageText;
    public Text Dots;
    public Button CloseButton;
    public AnimatedButton ActionButton;

    private FPSChecker _fpsChecker;

    /// <summary>
    /// Init must run before Show or Action, because isFpsLow reads the checker created here. Each
    /// call creates another checker GameObject.
    /// </summary>
    public void Init()
    {
        Init(false);
        _fpsChecker = new GameObject("TutorialFpsChecker").AddComponent<FPSChecker>();
    }

    /// <summary>
    /// Low means an average below 25 frames per second, as measured by the checker.
    /// </summary>
    public bool isFpsLow
    {
        get { return _fpsChecker.AvgFPS < 25f; }
    }

    public override void Show()
    {
        // When FPS is adequate the prompt never appears; Hide runs instead.
        if (!isFpsLow)
        {
            Hide();
            return;
        }

        MessageText.text = Localizator.s("GraphicsOptimizeMessage");
        Dots.gameObject.SetActive(false);
        ActionButton.gameObject.SetActive(true);
        CloseButton.gameObject.SetActive(true);

        base.Show();
    }

    public void Action()
    {
        MessageText.text = Localizator.s("optimizing");
        Dots.text = String.Empty;
        Dots.gameObject.SetActive(true);
        ActionButton.gameObject.SetActive(false);
        CloseButton.gameObject.SetActive(false);
        // The coroutines are started by their method names, so renaming those methods breaks these
        // calls.
        StartCoroutine("OptimizeCoroutine");
        StartCoroutine("DotsCoroutine");
    }

    private IEnumerator DotsCoroutine()
    {
        int dotsCount = 0;
        WaitForSeconds delay = new WaitForSeconds(0.25f);
        // Runs while this component is active and enabled, showing 0, 1, 2 and 3 dots each quarter
        // second; after three dots the count wraps back to none.
        while (isActiveAndEnabled)
        {
            string dots = String.Empty;
            for (int i = 0; i < dotsCount; i++)
            {
                dots += ".";
            }
            Dots.text = dots;
            dotsCount = (dotsCount + 1) % 4;
            yield return delay;
        }
    }

    private IEnumerator OptimizeCoroutine()
    {
        // Reads the saved level of each quality type from PlayerPrefs keys made of "Quality_" and
        // the enum name, with 0 for a missing key. The enum values 0..n-1 are cast to build the
        // keys.
        Dictionary<QualityWindow.QualityField.QualityType, int> settings =
            new Dictionary<QualityWindow.QualityField.QualityType, int>();
        for (int i = 0; i < Enum.GetValues(typeof(QualityWindow.QualityField.QualityType)).Length; i++)
        {
            settings.Add((QualityWindow.QualityField.QualityType)i,
                PlayerPrefs.GetInt("Quality_" + (QualityWindow.QualityField.QualityType)i));
        }
        
        WaitForSeconds checkFpsDelay = new WaitForSeconds(1f);
        bool fpsLow = true;

        // Each pass lowers one setting, then waits a second before re-measuring. The order is:
        // quality distance down to 2, texture quality down to 2, shadows down to 1, resolution
        // down to 1, then shadows, quality distance or texture, and resolution down to 0. For
        // example, with QualityDistance 4 and TextureQuality 3, the first pass sets distance to 2
        // and the second sets texture to 2.
        while (fpsLow)
        {
            if (settings[QualityWindow.QualityField.QualityType.QualityDistance] > 2)
            {
                settings[QualityWindow.QualityField.QualityType.QualityDistance] = 2;
                QualityWindow.SetSettingStatic(QualityWindow.QualityField.QualityType.QualityDistance, 2);
                yield return checkFpsDelay;
                fpsLow = _fpsChecker.AvgFPS < 25f;
            }
            else if (settings[QualityWindow.QualityField.QualityType.TextureQuality] > 2)
            {
                settings[QualityWindow.QualityField.QualityType.TextureQuality] = 2;
                QualityWindow.SetSettingStatic(QualityWindow.QualityField.QualityType.TextureQuality, 2);
                yield return checkFpsDelay;
                fpsLow = _fpsChecker.AvgFPS < 25f;
            }
            else if (settings[QualityWindow.QualityField.QualityType.ShadowDistance] > 1 || 
                settings[QualityWindow.QualityField.QualityType.ShadowResolution] > 1)
            {
                // Lowers whichever shadow setting is higher; on a tie ShadowResolution is lowered.
                // For example, 2 and 2 become 2 and 1, then 1 and 1.
                QualityWindow.QualityField.QualityType type =
                    settings[QualityWindow.QualityField.QualityType.ShadowDistance] >
                        settings[QualityWindow.QualityField.QualityType.ShadowResolution]
                        ? QualityWindow.QualityField.QualityType.ShadowDistance
                        : QualityWindow.QualityField.QualityType.ShadowResolution;
                settings[type]--;
                QualityWindow.SetSettingStatic(type, settings[type]);
                yield return checkFpsDelay;
                fpsLow = _fpsChecker.AvgFPS < 25f;
            }
            else if (settings[QualityWindow.QualityField.QualityType.Resolution] > 1)
            {
                settings[QualityWindow.QualityField.QualityType.Resolution] -= 1;
                QualityWindow.SetSettingStatic(QualityWindow.QualityField.QualityType.Resolution, settings[QualityWindow.QualityField.QualityType.Resolution]);
                yield return checkFpsDelay;
                fpsLow = _fpsChecker.AvgFPS < 25f;
            }
            else if (settings[QualityWindow.QualityField.QualityType.ShadowDistance] > 0 ||
                settings[QualityWindow.QualityField.QualityType.ShadowResolution] > 0)
            {
                QualityWindow.QualityField.QualityType type =
                    settings[QualityWindow.QualityField.QualityType.ShadowDistance] >
                        settings[QualityWindow.QualityField.QualityType.ShadowResolution]
                        ? QualityWindow.QualityField.QualityType.ShadowDistance
                        : QualityWindow.QualityField.QualityType.ShadowResolution;
                settings[type]--;
                QualityWindow.SetSettingStatic(type, settings[type]);
                yield return checkFpsDelay;
                fpsLow = _fpsChecker.AvgFPS < 25f;
            }
            else if (settings[QualityWindow.QualityField.QualityType.QualityDistance] > 0 ||
                settings[QualityWindow.QualityField.QualityType.TextureQuality] > 0)
            {
                // Lowers the higher of quality distance and texture quality; on a tie texture
                // quality is lowered.
                QualityWindow.QualityField.QualityType type =
                    settings[QualityWindow.QualityField.QualityType.QualityDistance] >
                        settings[QualityWindow.QualityField.QualityType.TextureQuality]
                        ? QualityWindow.QualityField.QualityType.QualityDistance 
                        : QualityWindow.QualityField.QualityType.TextureQuality;
                settings[type]--;
                QualityWindow.SetSettingStatic(type, settings[type]);
                yield return checkFpsDelay;
                fpsLow = _fpsChecker.AvgFPS < 25f;
            }
            else if (settings[QualityWindow.QualityField.QualityType.Resolution] > 0)
            {
                settings[QualityWindow.QualityField.QualityType.Resolution] -= 1;
                QualityWindow.SetSettingStatic(QualityWindow.QualityField.QualityType.Resolution, settings[QualityWindow.QualityField.QualityType.Resolution]);
                yield return checkFpsDelay;
                fpsLow = _fpsChecker.AvgFPS < 25f;
            }
            else
            {
                // Every tracked setting is at its floor, so the loop stops even if FPS is still
                // low.
                break;
            }
        }

        // Hides whether the loop ended on good FPS or ran out of settings to lower.
        Hide();
    }
}
