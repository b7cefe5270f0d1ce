/*
 * Shows a text message with a 0.5 s fade-in, holds it for the given number of seconds, then fades
 * it out over 0.5 s. Afterwards it hides the text and restores its original colour. Start runs it
 * once with "Hello" for 2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Toast : MonoBehaviour
{

    public Text txt;

    void Start()
    {
        showToast("Hello", 2);
    }

    private void showToast(string text, int duration)
    {
        StartCoroutine(showToastCOR(text, duration));
    }


    private IEnumerator showToastCOR(string text, int duration)
    {
        // The original colour is saved so the alpha changes made by the fades can be undone at the
        // end.
        Color originalColor = txt.color;

        txt.text = text;
        txt.enabled = true;

        //Fade in
        yield return fadeInAndOut(txt, true, 0.5f);

        //Wait for the duration
        float counter = 0;
        // Frame time is summed, so the hold lasts at least the duration and may run a frame
        // longer.
        while (counter < duration)
        {
            counter += Time.deltaTime;
            yield return null;
        }

        //Fade out
        yield return fadeInAndOut(txt, false, 0.5f);

        txt.enabled = false;
        txt.color = originalColor;
    }
    private IEnumerator fadeInAndOut(Text targetText, bool fadeIn, float duration)
    {
        //Set Values depending on if fadeIn or fadeOut
        float a, b;
        if (fadeIn)
        {
            a = 0f;
            b = 1f;
        }
        else
        {
            a = 1f;
            b = 0f;
        }

        // Only alpha changes; red, green and blue stay as they were when the fade began.
        Color currentColor = targetText.color;
        float counter = 0f;

        while (counter < duration)
        {
            counter += Time.deltaTime;
            // Example: with duration 0.5 and counter 0.25, a fade-in gives alpha 0.5. On the last
            // frame counter/duration passes 1, and Lerp clamps the result so alpha ends exactly at
            // b.
            float alpha = Mathf.Lerp(a, b, counter / duration);

            targetText.color = new Color(currentColor.r, currentColor.g, currentColor.b, alpha);
            yield return null;
        }
    }

}
