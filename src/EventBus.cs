using System;
using System.Collections.Generic;
    
/// <summary>
/// String-keyed publish/subscribe hub shared through one instance.
/// </summary>
public class EventBus
{
    private EventBus() {}

    private static EventBus _instance;

    public static EventBus GetInstance()
    {
        if (_instance == null) {
            _instance = new EventBus();
        }

        return _instance;
    }

    private readonly Dictionary<string, List<Action<object>>> _map = new Dictionary<string, List<Action<object>>>();

    public void Emit(string eventName, object eventData = null)
    {
        if (_map.ContainsKey(eventName)) {
            // A copy is run, so a listener may add or remove listeners for the same event during
            // Emit (as TaskSpecialUI does when it closes on NATIVE_TASK_SUCCESS).
            new List<Action<object>>(_map[eventName]).ForEach(x => x?.Invoke(eventData));
        }
    }

    public void AddListener(string eventName, Action<object> listener)
    {
        if (!_map.ContainsKey(eventName)) {
            _map.Add(eventName, new List<Action<object>>());
        }
        // Nothing stops duplicates; adding the same delegate twice makes it run twice per Emit.
        _map[eventName].Add(listener);
    }

    public void RemoveListener(string eventName, Action<object> listener)
    {
        if (_map.ContainsKey(eventName)) {
            _map[eventName].Remove(listener);
        }
    }

    public void RemoveAllListener(string eventName)
    {
        if (_map.ContainsKey(eventName)) {
            _map.Remove(eventName);
        }
    }
}
