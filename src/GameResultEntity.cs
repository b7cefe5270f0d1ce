/*
 * Holds one round's outcome as five integers: total points, round result, point reward, gold
 * reward and a showAds value. The fields are public and marked for Json.NET, and [Serializable]
 * also lets .NET or Unity serializers handle the type.
 */
using System;
using Newtonsoft.Json;
[Serializable]
public class GameResultEntity
{
    [JsonProperty]
    public int totalPoint;
    [JsonProperty]
    public int roundResult;
    [JsonProperty]
    public int pointReward;
    [JsonProperty]
    public int goldReward;
    [JsonProperty]
    public int showAds;
    /// <summary>
    /// The empty constructor lets a deserializer create the object first and then fill each field
    /// by name.
    /// </summary>
    public GameResultEntity() { }

    public GameResultEntity(int totalPoint, int roundResult, int pointReward, int goldReward, int showAds)
    {
        this.totalPoint = totalPoint;
        this.roundResult = roundResult;
        this.pointReward = pointReward;
        this.goldReward = goldReward;
        this.showAds = showAds;
    }

    /// <summary>
    /// Each property reads and writes the matching field directly, so a change through either name
    /// is seen through both.
    /// </summary>
    public int TotalPoint
    {
        get
        {
            return totalPoint;
        }set
        {
            this.totalPoint = value;
        }
    }
    public int RoundResult
    {
        get
        {
            return roundResult;
        }
        set
        {
            this.roundResult = value;
        }
    }
    public int PointReward
    {
        get
        {
            return pointReward;
        }
        set
        {
            this.pointReward = value;
        }
    }
    public int GoldReward
    {
        get
        {
            return goldReward;
        }
        set
        {
            this.goldReward = value;
        }
    }
    public int ShowAds
    {
        get
        {
            return showAds;
        }
        set
        {
            this.showAds = value;
        }
    }
}
