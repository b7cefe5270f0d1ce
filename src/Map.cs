/*
 * Pairs a map id with a list of Items, marked for Json.NET so the pair can be read from or written
 * to JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
public class Map
{
    [JsonProperty]
    public int id;
    [JsonProperty]
    public List<Item> data;

    public Map(){}

    public Map(int id, List<Item> list)
    {
        this.id = id;
        this.data = list;
    }

    public int getId()
    {
        return id;
    }

    public void setId(int id)
    {
        this.id = id;
    }

    /// <summary>
    /// Returns the stored list itself, so changes made to it also change this map's data.
    /// </summary>
    public List<Item> getList()
    {
        return data;
    }

    public void setList(List<Item> list)
    {
        this.data = list;
    }
}
