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
    public  Queue SuportQueueLocal = new Queue(2);
    public  Queue SuportQueueRemote = new Queue(2);

}
