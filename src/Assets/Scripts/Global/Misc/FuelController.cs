/*
 * Regenerates one fuel unit for every 600 seconds of synchronized time, up to a cap of 12, and
 * keeps the fuel bar in step. Start loads the persisted timestamp of the last regeneration, or
 * seeds it with the current time. Refresh runs once per realtime second, moves that timestamp
 * forward by whole 600-second steps and adds the units earned. While premium is on, the premium
 * fill replaces the normal one and regeneration is skipped. The static instance lets
 * SecondsToNextFuel read the timestamp from anywhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;

public class FuelController : MonoBehaviour
{
    [SerializeField]
    private Image fuelFill;

    [SerializeField]
    private Image premFill;
    
    [SerializeField]
    private Image FuelCenter;
    
    [SerializeField]
    private Transform fuelPosition;
    
    private DateTime _lastFuel;

    private static FuelController _instance;

    private bool premiumOn;

    void Start()
    {
        if (SavePrefs.HasKey("LastFuel", true))
            _lastFuel = new DateTime(SavePrefs.Get<long>("LastFuel", 0L, true));
        else
        {
            _lastFuel = SynchronizedTime.Time;
            SavePrefs.Set<long>("LastFuel", _lastFuel.Ticks, true);
        }

        PlayerInfo.OnParamChanged.AddListener(ReDrawFill);
        ReDrawFill(PlayerInfo.Param.Fuel, PlayerInfo.Get(PlayerInfo.Param.Fuel));

        GlobalUpdater.AddListener(GlobalUpdater.UpdaterType.Seconds1000msRealtime, Refresh);

        _instance = this;
        CheckPosition();
    }

    void OnDestroy()
    {
        PlayerInfo.OnParamChanged.RemoveListener(ReDrawFill);
        _instance = null;
        GlobalUpdater.RemoveListener(GlobalUpdater.UpdaterType.Seconds1000msRealtime, Refresh);
    }

    private void Refresh()
    {
        //Premium!
        if (StaticData.IsPremium)
        {
            if (!premiumOn)
            {
                fuelFill.gameObject.SetActive(false);
                premFill.gameObject.SetActive(true);
                FuelCenter.color = premFill.color;

                premiumOn = true;
            }
            // Returning here means _lastFuel does not advance while premium is on, so the elapsed
            // time is counted once premium ends.
            return;
        }
        else if (premiumOn)
        {
            fuelFill.gameObject.SetActive(true);
            premFill.gameObject.SetActive(false);
            FuelCenter.color = fuelFill.color;

            premiumOn = false;
        }

        double secondsPassed = (SynchronizedTime.Time - _lastFuel).TotalSeconds;

        // Only whole intervals count. For 1500 seconds this gives 2 units, and _lastFuel moves by
        // just 1200, so the leftover 300 seconds carry over to the next refresh.
        int fuels = (int)(secondsPassed / 600d);

        if (fuels > 0)
        {
            _lastFuel = _lastFuel.AddSeconds(fuels * 600f);
            SavePrefs.Set<long>("LastFuel", _lastFuel.Ticks, true);
            AddFuel(fuels);
        }

    }

    void ReDrawFill(PlayerInfo.Param type, float count)
    {
        // Fill is the fuel amount over the cap of 12; for example, 6 fuel gives 0.5.
        if (type == PlayerInfo.Param.Fuel)
            fuelFill.fillAmount = count / 12f;
    }

    public static int SecondsToNextFuel()
    {
        if (_instance == null)
            return 600;

        // Returns the time left until _lastFuel plus 600 seconds, or a flat 600 when no instance
        // exists.
        return (int)((_instance._lastFuel - SynchronizedTime.Time).TotalSeconds + 600d);
    }

    public static void AddFuel(int count)
    {
        // If the sum would pass the cap, fuel is set to 12 instead of adding the full count.
        if (PlayerInfo.Get(PlayerInfo.Param.Fuel) + count > 12f)
            PlayerInfo.Set(PlayerInfo.Param.Fuel, 12f);
        else
            PlayerInfo.Add(PlayerInfo.Param.Fuel, count);
    }

    public void ShowFuelWindow()
    {
	    Dordevel.UI.ScreenController.Show<FuelInfoWindow>();
	    Amplitude.Instance.logEvent("open_fuel_window", new Dictionary<string, object>() { { "remain", PlayerInfo.Get(PlayerInfo.Param.Fuel) } });
    }

    void CheckPosition()
    {
        var tr = transform;
        tr.position = fuelPosition.position;
        var lp = tr.localPosition;
        // After snapping to fuelPosition, a negative local x is pulled back to 0.
        if (lp.x < 0)
        {
            lp.x = 0;
            tr.localPosition = lp;
        }
    }
}
