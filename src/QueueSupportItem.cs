/*
 * Holds two queues, local and remote, reached through a static instance that Start assigns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QueueSupportItem : MonoBehaviour
{
    
    public static QueueSupportItem instance;
    void Start()
    {
        instance = this;
    }
    public  Queue SupportQueueLocal = new Queue(2);
    public  Queue SupportQueueRemote = new Queue(2);

}
