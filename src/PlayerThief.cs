/*
 * Holds how many points were stolen and which player stole them. The private fields are filled by
 * the constructor or by Json.NET through [JsonProperty], and are exposed read-only.
 */
using Newtonsoft.Json;
public class PlayerThief 
{
    [JsonProperty]
    private int stolenPoint;
    [JsonProperty]
    private string playerStole;

    public PlayerThief(int stolenPoint, string playerStole)
    {
        this.stolenPoint = stolenPoint;
        this.playerStole = playerStole; 
    }

    public int getStolenPoint()
    {
        return this.stolenPoint;
    }

    public string getPlayerStole()
    {
        return this.playerStole;
    }
}
