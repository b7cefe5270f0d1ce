using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using UnityEngine;
public class MatchingController : MonoBehaviour
{
    private SmartFox sfs;
    // Start is called before the first frame update
    void Start()
    {
        sfs = DefaultNamespace.BasicSFSManager.getInstance(gameObject).getSFS();
    }

    // Update is called once per frame
    void Update()
    {

    }

    
    
}
