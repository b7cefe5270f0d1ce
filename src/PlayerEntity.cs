/*
 * Serializable plain data for one player's state in a room; Unity can show and save its public
 * fields.
 */
using UnityEngine;

[System.Serializable]
public class PlayerEntity
{
    public int totalPoint;
    public bool readyToPlay;
    public string name;
    public bool isOwner;
    public int gender;
    public bool isNotRoomOwner;
    public int matchScore;
    public int lastRoundResult;
}
