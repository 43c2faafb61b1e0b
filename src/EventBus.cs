/*
 * Process-wide hub keyed by event name: listeners register per name, and Emit calls each with the
 * event's data.
 */
using System;
using System.Collections.Generic;

public class EventBus {
    private static EventBus _instance;
    private readonly Dictionary<string,List<Action<object>>> _map = new Dictionary<string, List<Action<object>>>();
    private EventBus()
    {
        
    }
    public static EventBus GetInstance()
    {
        if (_instance == null)
        {
            _instance = new EventBus();
        }
        return _instance;
    }
    public void Emit(string eventName,object eventData = null)
    {
        if (_map.ContainsKey(eventName))
        {
            // Dispatches over a copy, so a handler may add or remove listeners of this same event.
            new List<Action<object>>(_map[eventName]).ForEach(x =>
            {
                if (x != null)
                {
                    x(eventData);
                }
               
            });
        }
    }

    public void EmitOnce(string eventName, object eventData = null)
    {
        if (_map.ContainsKey(eventName))
        {
            // Runs the listeners, then drops the event's whole listener list, so later Emit calls
            // reach only listeners added afterward.
            _map[eventName].ForEach(x =>
            {
                x?.Invoke(eventData);
            });
            RemoveAllListener(eventName);
        }
    }

    public void AddListener(string eventName,Action<object> listener)
    {
        if (!_map.ContainsKey(eventName))
        {
            _map.Add(eventName,new List<Action<object>>());
        }
        // The same delegate can be added twice and then runs twice per Emit; RemoveListener takes
        // out one occurrence.
        _map[eventName].Add(listener);
    }

    public void RemoveListener(string eventName,Action<object> listener)
    {
        if(_map.ContainsKey(eventName)){
            _map[eventName].Remove(listener);
        }
    }

    public void RemoveAllListener(string eventName)
    {
        if (_map.ContainsKey(eventName))
        {
            _map.Remove(eventName);
        }
    }
}
