/*
 * Keeps the last ten per-frame rates in a ring buffer and AvgFPS returns their mean. Each rate is
 * the inverse of the real seconds since the previous Update.
 */
using System.Linq;
using UnityEngine;

public class FPSChecker : MonoBehaviour
{
    private int counter;
    public float[] FPS;
    private float lastFpsCheck;

    public float AvgFPS { get { return FPS.Average(); } }

    private void Start()
    {
        lastFpsCheck = Time.realtimeSinceStartup;
        counter = 0;
        FPS = new float[10];
    }

    private void Update()
    {
        FPS[counter] = 1.0f / (Time.realtimeSinceStartup - lastFpsCheck);
        lastFpsCheck = Time.realtimeSinceStartup;
        counter = (counter + 1) % 10;
    }
}
