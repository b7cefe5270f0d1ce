/*
 * Loads an effect prefab from Resources and loops forever, spawning a copy here as this object's
 * child after a random wait, then removing it one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiamondGreenEffect : MonoBehaviour
{
    // Start is called before the first frame update
    float timeToCreate;
    GameObject CircleEffect;
    void Start()
    {
        CircleEffect = Resources.Load("Prefabs/Effect/DiamondGreenEffect") as GameObject;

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
            // Only the first wait uses the 0 to 7 second range; every later wait is drawn from 0
            // to 5.
            timeToCreate = Random.Range(0, 5f);
            Destroy(p, 1f);

        }

    }
}
