/*
 * Loads an effect prefab from Resources and loops forever: after a random wait of 0 to 7 seconds
 * it spawns a copy here as this object's child, draws the next wait and removes the copy 2 seconds
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnchorLightEffect : MonoBehaviour
{
    // Start is called before the first frame update
    float timeToCreate;
    GameObject CircleEffect;
    void Start()
    {
        CircleEffect = Resources.Load("Prefabs/Effect/AnchorLightEffect") as GameObject;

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
            timeToCreate = Random.Range(0, 7f);
            // Copies can overlap; waits of 0.5 s with this 2 s life keep about four alive at once.
            Destroy(p, 2f);

        }

    }
}
