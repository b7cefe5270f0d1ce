/*
 * Stretches the attached sprite horizontally to fill the main orthographic camera's view width at
 * Awake, leaving its height unchanged, and places it at depth 5.
 */
using UnityEngine;
public class ScaleBackground : MonoBehaviour
{

    private void Awake()
    {
        SpriteRenderer sr= GetComponent<SpriteRenderer>();
        float height = Camera.main.orthographicSize * 2.0f;
        Vector2 screenSize = new Vector2(Camera.main.aspect * height, height);
        Vector2 spriteSize = sr.sprite.bounds.size;
        Vector2 scale = transform.localScale;
        scale.x *= screenSize.x / spriteSize.x;
        transform.position = new Vector3(0, 0, 5);
        transform.localScale = scale;
        Debug.Log("da scale");
    }
}
