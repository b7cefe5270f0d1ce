/*
 * Loads an effect prefab from Resources and loops forever, spawning a copy here as this object's
 * child after a random 0 to 7 second wait, then removing it one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoldEffect : MonoBehaviour
{
    // Start is called before the first frame update
    float timeToCreate;
    GameObject CircleEffect;
    void Start()
    {
        CircleEffect = Resources.Load("Prefabs/Effect/GoldEffect") as GameObject;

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
            // The float overload of Random.Range includes both ends, so a wait of exactly 0 or 7 s
            // can occur.
            timeToCreate = Random.Range(0, 7f);
            Destroy(p, 1f);

        }

    }
}
