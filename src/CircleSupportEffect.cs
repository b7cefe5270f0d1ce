/*
 * Each frame shows circle_p1s1 while the scene object Player1SP1 has any child and hides it
 * otherwise, and does the same for circle_p1s2 with Player1SP2. Both holders are looked up by name
 * once in Start.
 */
using UnityEngine;

public class CircleSupportEffect : MonoBehaviour
{
    // Start is called before the first frame update
    GameObject Player2SP1, Player2SP2, Player1SP1, Player1SP2;
    [SerializeField] GameObject circle_p1s1, circle_p1s2;

    void Start()
    {
        Player1SP1 = GameObject.Find("Player1SP1");
        Player1SP2 = GameObject.Find("Player1SP2");
    }

    // Update is called once per frame
    void Update()
    {
        if (Player1SP1.transform.childCount > 0)
        {
            circle_p1s1.SetActive(true);
        }
        else
        {
            circle_p1s1.SetActive(false);

        }
        if (Player1SP2.transform.childCount > 0)
        {
            circle_p1s2.SetActive(true);
        }
        else
        {
            circle_p1s2.SetActive(false);

        }
    }
}
