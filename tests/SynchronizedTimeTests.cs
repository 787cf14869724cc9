/*
 * Tests the synchronized game clock: it advances with the simulated engine loop, moves the day
 * counter at the daily update, carries on from a saved value after its instance is rebuilt, and
 * jumps ahead when the time server reports a later time. xUnit runs the constructor once per test,
 * so each test starts with a fresh data directory and a newly initialized clock.
 */
using System;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Dordevel;
using UnityEngine;
using Xunit;

public class SynchronizedTimeTests
{
    public SynchronizedTimeTests()
    {
        // The data path is set before Init so that the clock's saved state lives in an empty
        // directory that belongs to this test alone.
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", HostRun.NewDataPath());
        SynchronizedTime.Init();
    }

    [Fact]
    public void TimeMovesWithTheEngineClockAndCountsDayUpdates()
    {
        var start = SynchronizedTime.Time;
        EngineLoop.Run(10f);
        Assert.Equal(10.0, (SynchronizedTime.Time - start).TotalSeconds, 1);

        int days = SynchronizedTime.DaysPlayed;
        var untilUpdate = SynchronizedTime.TimeToDayUpdate;
        Assert.InRange(untilUpdate.TotalHours, 0, 24);
        float frame = EngineLoop.FrameTime;
        // With 60-second frames, a run of a whole day takes few frames. The old frame time is put
        // back right after the run.
        EngineLoop.FrameTime = 60f;
        EngineLoop.Run((float)untilUpdate.TotalSeconds + 3600f);
        EngineLoop.FrameTime = frame;
        Assert.Equal(days + 1, SynchronizedTime.DaysPlayed);
        // The run ends one hour past the update, which leaves 24 - 1 = 23 hours until the next
        // one.
        Assert.Equal(23.0, SynchronizedTime.TimeToDayUpdate.TotalHours, 1);
    }

    [Fact]
    public void AfterARebootTheTimeGoesOnFromTheSavedTime()
    {
        SynchronizedTime.Save();
        SavePrefs.Set<long>("LastTimerTime", SynchronizedTime.GetBootTime() + 3600000L, true);
        // The private static instance is destroyed and cleared, so Init builds a new one, as after
        // a restart, and must read the saved timer value.
        var instance = typeof(SynchronizedTime).GetField("_instantinate", BindingFlags.NonPublic | BindingFlags.Static);
        UnityEngine.Object.Destroy(((SynchronizedTime)instance.GetValue(null)).gameObject);
        instance.SetValue(null, null);
        SynchronizedTime.Init();
        var start = SynchronizedTime.Time;
        EngineLoop.Run(10f);
        Assert.Equal(10.0, (SynchronizedTime.Time - start).TotalSeconds, 1);
    }

    [Fact]
    public void ALaterTimeFromTheTimeServerReplacesTheClock()
    {
        var server = new HttpListener();
        int port = new System.Random().Next(20000, 60000);
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        var later = DateTime.UtcNow.AddDays(10);
        // The listener answers one request only, with the later time as whole seconds since
        // 1970-01-01.
        server.BeginGetContext(result =>
        {
            var context = server.EndGetContext(result);
            var body = Encoding.UTF8.GetBytes(((long)(later - new DateTime(1970, 1, 1)).TotalSeconds).ToString());
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }, null);
        var map = Environment.GetEnvironmentVariable("TANKS_URL_MAP");
        Environment.SetEnvironmentVariable("TANKS_URL_MAP", "http://api.dordevel.org/=http://127.0.0.1:" + port + "/");
        try
        {
            // Each 20 ms real sleep gives the asynchronous request time to finish. The loop stops
            // early once the clock reaches the later time.
            for (int i = 0; i < 200 && SynchronizedTime.Time < later; i++)
            {
                EngineLoop.Run(0.1f);
                Thread.Sleep(20);
            }
            Assert.InRange((SynchronizedTime.Time - later).TotalSeconds, 0, 10);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TANKS_URL_MAP", map);
            server.Close();
        }
    }
}
