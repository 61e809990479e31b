using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Named events: listeners of a name are called each time the event of that name is triggered.
/// </summary>
public static class EventManager
{
	private static readonly Dictionary<string, UnityAction> events = new Dictionary<string, UnityAction>();

	public static void StartListening(string eventName, UnityAction listener)
	{
		UnityAction current;
		if (events.TryGetValue(eventName, out current))
		{
			events[eventName] = current + listener;
		}
		else
		{
			events[eventName] = listener;
		}
	}

	public static void StopListening(string eventName, UnityAction listener)
	{
		UnityAction current;
		if (events.TryGetValue(eventName, out current))
		{
			current -= listener;
			if (current == null)
			{
				events.Remove(eventName);
			}
			else
			{
				events[eventName] = current;
			}
		}
	}

	public static void TriggerEvent(string eventName)
	{
		UnityAction current;
		if (events.TryGetValue(eventName, out current) && current != null)
		{
			current();
		}
	}
}
