/*
 * Lazily builds a single shared 1x1 white sprite and returns that same instance to every caller.
 */
using UnityEngine;

public static class EmptySprite {

    private static Sprite instance;

    public static Sprite Get() {

        // Unity's overloaded null check is also true for a destroyed sprite, so one is rebuilt in
        // that case.
        if (instance == null) instance = OnePixelWhiteSprite();
        return instance;
    }


    //----------------------------------
    // Private Methods
    //----------------------------------
    private static Sprite OnePixelWhiteSprite() {

        Texture2D texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, Color.white);
        texture.Apply();

        Rect rect = new Rect(0, 0, 1, 1);
        // A zero pivot puts the sprite's origin at its bottom-left corner.
        Vector2 pivot = Vector2.zero;
        return Sprite.Create(texture, rect, pivot);
    }
}
