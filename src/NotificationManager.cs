/*
 * Registers itself as the shared notification manager and shows queued notifications one at a
 * time. ShowNotification finds a listed notification by identifier and queues it. Update dequeues
 * and shows the next one only after the current one reports inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    [SerializeField] List<Notification> notifications = new List<Notification>();
    [SerializeField] Queue<Notification> notificationQue = new Queue<Notification>();
    Notification currentNotification;

    void Awake()
    {
        ComponentManager<NotificationManager>.Value = this;
    }

    void Update()
    {
        if(notificationQue.Count == 0)
        {
            return;
        }

        // Once Hide clears active, the reference is dropped below, and the next item is shown on
        // the following frame.
        if(currentNotification == null)
        {
            currentNotification = notificationQue.Dequeue();
            currentNotification.Show();
        }

        if(!currentNotification.active)
        {
            currentNotification = null;
        }
    }

    public Notification ShowNotification(string identifier)
    {
        Notification notification = notifications.Find(n => n.identifier == identifier);

        if(notification == null)
        {
            Debug.LogWarning("Can't find notification with identifier " + identifier);
            return null;
        }

        notificationQue.Enqueue(notification);
        return notification;
    }
}
