/*
 * Sets the animator's "isCatch" bool to the value setAnim receives.
 */
using UnityEngine;

public class Anchor : MonoBehaviour
{
    [SerializeField] private Animator anim;

    public void setAnim(bool isCatch)
    {
        anim.SetBool("isCatch", isCatch);
    }
}
