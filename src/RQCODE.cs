/*
 * Holds a numeric code and a message read from or written to JSON.
 */
using Newtonsoft.Json;

public class RQCODE
{
	[JsonProperty]
	public int code;
    [JsonProperty]
    public string message;          


    public RQCODE() { }
   
}
