/*
 * Describes one item with a name, type and subtype, mass (weight), point reward, position, numeric
 * id, string key and a botAction flag. Public fields and [Serializable] let Unity or .NET
 * serializers read it, while the get/set pairs are plain field accessors.
 */
using System;
using UnityEngine;
[Serializable]
public class Item
{
    public string name;
    public int type;
    public int sub_type;
    public float mass; //trọng lượng
    public int point; //điểm thưởng
    public int position;
    public int id;
    public string key;
    /// <summary>
    /// This is only set by the second constructor or by setBotAction, so it stays false when the
    /// item is built any other way.
    /// </summary>
    public bool botAction;
    /// <summary>
    /// The empty constructor lets a serializer create the item and then fill the public fields one
    /// by one.
    /// </summary>
    public Item() { }

    /// <summary>
    /// Sets every field except botAction, which keeps the default of false.
    /// </summary>
    public Item(string name, int type, int sub_type, float mass, int point, int position, int id, string key)
    {
        this.name = name;
        this.type = type;
        this.sub_type = sub_type;
        this.mass = mass;
        this.point = point;
        this.position = position;
        this.id = id;
        this.key = key;
    }

    /// <summary>
    /// Same as the constructor above, but it also sets botAction, so callers can mark the item in a
    /// single call.
    /// </summary>
    public Item(string name, int type, int sub_type, float mass, int point, int position, int id, string key,bool botAction)
    {
        this.name = name;
        this.type = type;
        this.sub_type = sub_type;
        this.mass = mass;
        this.point = point;
        this.position = position;
        this.id = id;
        this.key = key;
        this.botAction = botAction;
    }

    public string getName()
    {
        return name;
    }

    public void setName(string name)
    {
        this.name = name;
    }

    public int getType()
    {
        return type;
    }

    public void setType(int type)
    {
        this.type = type;
    }

    public int getSub_type()
    {
        return sub_type;
    }

    public void setSub_type(int sub_type)
    {
        this.sub_type = sub_type;
    }

    public float getMass()
    {
        return mass;
    }

    public void setMass(float mass)
    {
        this.mass = mass;
    }

    public int getPoint()
    {
        return point;
    }

    public void setPoint(int point)
    {
        this.point = point;
    }

    public int getPosition()
    {
        return position;
    }

    public void setPosition(int position)
    {
        this.position = position;
    }

    public int getId()
    {
        return id;
    }

    public void setId(int id)
    {
        this.id = id;
    }

    public string getKey()
    {
        return key;
    }

    public void setKey(string key)
    {
        this.key = key;
    }

    public void setBotAction(bool action)
    {
        this.botAction = action;
    }

    /// <summary>
    /// Returns the flag as it was last set, or false if nothing ever set it.
    /// </summary>
    public bool isBotAction()
    {
        return this.botAction;
    }
}
