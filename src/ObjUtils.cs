/*
 * Thin wrappers over Newtonsoft.Json, plus conversion of any object into a SmartFox ISFSObject by
 * way of its JSON text.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Entities.Data;
using UnityEngine;


public static class ObjUtils {

    public static ISFSObject getSFSObjFromObject(object o)
    {
        // The object is serialized twice, once for the log and once to build the SFSObject.
        Debug.Log("getSFSObjFromObject: " + objToJson(o));
        return SFSObject.NewFromJsonData(objToJson(o));
    }

    public static T objFromJson<T>(string j) {
        return JsonConvert.DeserializeObject<T>(j);
    }

    public static List<T> objListFromJson<T>(string json)
    {
        return JsonConvert.DeserializeObject<List<T>>(json);
    }

    public static List<T> listFromJson<T>(string j) {
        return JsonConvert.DeserializeObject<List<T>>(j);
    }

    public static string objToJson(object o) {
        return JsonConvert.SerializeObject(o);
    }

    /// <summary>
    /// Keys and values share the single type T.
    /// </summary>
    public static Dictionary<T, T> dictionaryfromjson<T>(string j) {
        return JsonConvert.DeserializeObject<Dictionary<T, T>>(j);
    }
}
