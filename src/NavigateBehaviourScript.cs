/*
 * Shows one page at a time by activating only the chosen index in pages and recording it in
 * position; the static instance is the last one awakened, and GoToHome selects index 2.
 */
using System.Collections;
using UnityEngine;

public class NavigateBehaviourScript : MonoBehaviour
{
    public static NavigateBehaviourScript instance;
    public int position = 2;
    [SerializeField] private GameObject[] pages;

    void Awake()
    {
        instance = this;
    }

    public IEnumerator select(int page)
    {
        position = page;
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].SetActive(i == page);
        }
        yield break;
    }

    public void GoToHome()
    {
        StartCoroutine(select(2));
    }
}
