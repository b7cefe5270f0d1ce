/*
 * Shows or hides this object's sprite on demand and mirrors it horizontally by negating its x
 * scale, so two reflact calls restore the original.
 */
using UnityEngine;

public class enableX2Speed : MonoBehaviour
{
    // Start is called before the first frame update
    SpriteRenderer spriteRenderer;
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }
    public void enableX2(bool enable)
    {
        spriteRenderer.enabled = enable;
    }
    // Update is called once per frame
    void Update()
    {

    }
    public void reflact()
    {
        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);

   
    }
}
