/*
 * Loads the CircleAE prefab from Resources and loops forever, spawning a copy here as this
 * object's child after a random wait, then removing it one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomCreateEffect : MonoBehaviour
{
    // Start is called before the first frame update
    float timeToCreate;
    GameObject CircleEffect;
    void Start()
    {
        CircleEffect = Resources.Load("Prefabs/CircleAE") as GameObject;

        // Only this first wait can reach 10 s; every later wait is drawn from 0 to 7.
        timeToCreate = Random.Range(0, 10f);
        StartCoroutine(WaitAndPrint());
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private IEnumerator WaitAndPrint()
    {

        while (true)
        {
            yield return new WaitForSeconds(timeToCreate);
            GameObject p = Instantiate(CircleEffect, transform.position, Quaternion.identity);
            p.transform.parent = transform;
            timeToCreate = Random.Range(0, 7f);
            Destroy(p, 1f);

        }

    }
}
