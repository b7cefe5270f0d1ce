/*
 * Holds a player's pull result, marked for Json.NET: the username, a result type, the points
 * added, and the pulled item's key and id. Read-only getters expose each value.
 */
using Newtonsoft.Json;

public class PlayerPulledObjectResult
{
    [JsonProperty]
    public string username;
    [JsonProperty]
    public int resultType;
    [JsonProperty]
    public int pointAdd;
    [JsonProperty]
    public string itemKey;
    [JsonProperty]
    public int itemId;
    public PlayerPulledObjectResult(string username, int resultType, int pointAdd, string itemKey, int itemId)
    {
        this.username= username;
        this.resultType= resultType;
        this.pointAdd= pointAdd;
        this.itemKey= itemKey;
        this.itemId = itemId;
    }

    /// <summary>
    /// The empty constructor lets Json.NET create the object and then fill the public fields.
    /// </summary>
    public PlayerPulledObjectResult(){}
    public string getUserName()
    {
        return this.username;
    }

    public int getResultType()
    {
        return this.resultType;
    }

    public int getPointAdd()
    {
        return this.pointAdd;
    }

    public string getItemKey()
    {
        return this.itemKey;
    }
    public int getItemId()
    {
        return this.itemId;
    }
}
