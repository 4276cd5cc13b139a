/*
 * Asset that stores a list of notification entries and a class name string; print walks the list
 * in order and calls Print on each entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Velnotia.Notifications
{
    [Serializable]
    public class DataHolder : ScriptableObject
    {
        public List<NotificationInstance> notifications = new List<NotificationInstance>();
        public string unityClass = "com.unity3d.player.UnityPlayerNativeActivity";

        public void print()
        {
            foreach (var notificationIns in notifications)
            {
                notificationIns.Print();
            }
        }
    }
}
