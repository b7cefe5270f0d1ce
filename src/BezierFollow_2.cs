/*
 * Moves this object once along a cubic Bezier curve whose four control points are the first four
 * children of the object tagged Routes2, starting from Start. The run ends when the curve
 * parameter reaches 1 or when a 2D trigger is entered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BezierFollow_2 : MonoBehaviour
{
    private Transform routes;
    private int routeToGo;
    private float tParam;
    private Vector2 catPosition;
    private float speedModifier;
    private bool coroutineAllowed;
    private Coroutine routeCoroutine;

    // Start is called before the first frame update
    void Start()
    {
        routes = GameObject.FindGameObjectWithTag("Routes2").transform;
        tParam = 0f;
        speedModifier=2.5f;
        ThrowBoom();
    }


    // Update is called once per frame
    void Update()
    {

        
    }
    public void ThrowBoom()
    {
        routeCoroutine = StartCoroutine(GoByTheRoute());
    }
    private IEnumerator GoByTheRoute()
    {
        Vector2 p0 = routes.GetChild(0).position;

        Vector2 p1 = routes.GetChild(1).position;
    
        Vector2 p2 = routes.GetChild(2).position;

        Vector2 p3 = routes.GetChild(3).position;

        while (tParam < 1)
        {
            // With speedModifier 2.5 the curve takes about 0.4 s. At 60 fps each frame adds about
            // 0.042; the last step is cut at 1, so the object ends on p3.
            tParam = Mathf.Min(tParam + Time.deltaTime * speedModifier, 1);

            catPosition =Mathf.Pow(1-tParam,3)* p0 +3*Mathf.Pow(1-tParam,2)*tParam*p1
            +3*(1-tParam)*Mathf.Pow(tParam,2)*p2+Mathf.Pow(tParam,3)*p3;

            transform.position = catPosition;
            yield return new WaitForEndOfFrame();
        }
    }
    private void OnTriggerEnter2D( Collider2D collision) {

        Debug.Log("On triger");
        if (routeCoroutine != null)
        {
            StopCoroutine(routeCoroutine);
        }

    }

}
