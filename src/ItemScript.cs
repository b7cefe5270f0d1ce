/*
 * Unity component holding one item's data, a SmartFox connection and a private drag flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using System.Runtime.CompilerServices;

[System.Serializable]
public class ItemScript : MonoBehaviour
{
    public Item itemInfor;
    SmartFox sfs;
    bool isDrag;
}
