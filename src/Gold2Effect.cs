/*
 * Loads an effect prefab from Resources and loops forever, spawning a copy here as this object's
 * child after a random wait, then removing it one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gold2Effect : MonoBehaviour
{
    // Start is called before the first frame update
    float timeToCreate;
    GameObject CircleEffect;
    void Start()
    {
        CircleEffect = Resources.Load("Prefabs/Effect/Gold2Effect") as GameObject;

        timeToCreate = Random.Range(0, 7f);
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
            // After the first 0 to 7 second wait, later waits range up to 10 s, averaging 5 s
            // instead of 3.5 s.
            timeToCreate = Random.Range(0, 10f);
            Destroy(p, 1f);

        }

    }
}
