using UnityEngine;
public class PlayerBodyController : MonoBehaviour
{
    Animator anim;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setAnim(int state)
    {
        Debug.Log(state);
    }
}
