/*
 * Plays a sound by name, which here only writes the name to the log; PlayClick plays the sound
 * named Click.
 */
using UnityEngine;

namespace Dordevel
{
    public static class SoundManager
    {
        public static void Play(string name)
        {
            Debug.Log("Sound: " + name);
        }

        public static void PlayClick()
        {
            Play("Click");
        }
    }
}
