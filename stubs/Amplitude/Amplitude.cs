// Stand-in for the Amplitude analytics SDK (Amplitude Unity plug-in): keeps the user properties and events and logs each through Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Amplitude
{
    public sealed class Event
    {
        internal Event(string name, IDictionary<string, object> properties)
        {
            Name = name;
            Properties = new Dictionary<string, object>(properties ?? new Dictionary<string, object>());
        }

        public string Name { get; }
        public IReadOnlyDictionary<string, object> Properties { get; }
    }

    private static Amplitude _instance;
    private readonly Dictionary<string, object> _userProperties = new Dictionary<string, object>();
    private readonly List<Event> _events = new List<Event>();

    public static Amplitude Instance { get { return _instance ?? (_instance = new Amplitude()); } }

    // What the game sent so far: user properties by name, and events in order.
    public IReadOnlyDictionary<string, object> UserProperties { get { return _userProperties; } }
    public IReadOnlyList<Event> Events { get { return _events; } }

    public void logEvent(string evt)
    {
        logEvent(evt, null);
    }

    public void logEvent(string evt, IDictionary<string, object> properties)
    {
        var e = new Event(evt, properties);
        // Unlike the Amplitude SDK, which sends events to Amplitude's servers, this stub only
        // keeps them in Events and writes them to the Unity log.
        _events.Add(e);
        Debug.Log("Amplitude event " + evt + (e.Properties.Count == 0 ? "" : " {" + string.Join(", ", e.Properties.Select(p => p.Key + "=" + p.Value)) + "}"));
    }

    public void setUserProperty(string property, bool value) { SetProperty(property, value); }
    public void setUserProperty(string property, float value) { SetProperty(property, value); }
    public void setUserProperty(string property, int value) { SetProperty(property, value); }
    public void setUserProperty(string property, string value) { SetProperty(property, value); }

    private void SetProperty(string property, object value)
    {
        _userProperties[property] = value;
        Debug.Log("Amplitude user property " + property + "=" + value);
    }
}
