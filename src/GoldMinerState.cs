/*
 * Holds a room state and a countdown value in private fields that only Json.NET fills, through
 * [JsonProperty], and exposes them through read-only getters.
 */
using UnityEngine;
using Newtonsoft.Json;
public class GoldMinerState
{
    [JsonProperty]
    private int roomState;
   
    [JsonProperty]
    private int timeCountDown;
    

    public int getTimeCountDown()
    {
        return this.timeCountDown;
    }

    public int getRoomState()
    {
        return this.roomState;
    }
}
