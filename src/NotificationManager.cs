/*
 * Keeps a process-wide map from each event name to the components subscribed to it. FireEvent
 * delivers an event by calling Unity's SendMessage on each subscriber, using the event name as the
 * method name and passing an optional argument. A subscriber therefore needs a method named
 * exactly after the event. Subscribers are called in the order they subscribed and stay listed
 * until an unsubscribe or removal method drops them.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NotificationManager
{
    private static Dictionary<string, List<Component>> events = new Dictionary<string, List<Component>>();

    // 将触发事件的对象注册到事件执行队列的末尾
    public static void Subscribe(Component comp, string eventName)
    {
        if (!events.ContainsKey(eventName))
        {
            events.Add(eventName, new List<Component>());
        }

        // A component that subscribes twice to the same event is kept once, so it receives each
        // firing once.
        if (!events[eventName].Contains(comp))
        {
            events[eventName].Add(comp);
        }
    }

    // 通过各个已经被注册的事件并且触发相应的操作
    public static void FireEvent(string eventName, object value = null)
    {
        if (!events.ContainsKey(eventName))
        {
            Debug.LogWarning(string.Format("Unable to fire {0} event. The event has not been registered before.", eventName));
            return;
        }

        List<Component> listeners = events[eventName];
        for (int i = 0; i < listeners.Count; i++)
        {
            // The loop reads Count on every pass, so a listener added during this firing is also
            // reached in the same pass.
            listeners[i].SendMessage(eventName, value);
        }
    }

    // 移除事先被订阅的对象 例如当这个对象被销毁时
    public static void UnsubscribeFromAllEvents(Component comp)
    {
        foreach (string key in events.Keys)
        {
            // 如果这个comp 被注册到指定事件key之下
            if (events[key].Contains(comp))
            {
                // 便移除它
                events[key].Remove(comp);
            }
        }
    }

    // 取消对特定事件的订阅
    public static void Unsubscribe(Component comp, string eventName)
    {
        // 若事件未注册 则返回
        if (!events.ContainsKey(eventName))
        {
            return;
        }
        // 如果事件存在但是对象未被注册
        if (!events[eventName].Contains(comp))
        {
            Debug.LogWarning(string.Format("The {0} object has not been subscribed to {1} event.", comp, eventName));
            return;
        }
        // 如果事件已存在且对象已注册 则移除
        events[eventName].Remove(comp);
    }

    // 移除指定事件
    public static void RemoveEvent(string eventName)
    {
        if (events.ContainsKey(eventName))
        {
            events.Remove(eventName);
        }
        else
        {
            Debug.LogWarning(string.Format("Unable to remove {0} event. The event has not been registered before.", eventName));
        }
    }

    // 清除所有已注册的事件
    public static void ClearEvents()
    {
        events.Clear();
    }
}
