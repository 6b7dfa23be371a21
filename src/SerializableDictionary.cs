/*
 * Lets Unity's serializer store a Dictionary. Before serialization the pairs are copied into two
 * parallel lists, and after deserialization the dictionary is rebuilt from them. Each step is
 * logged.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>,
	ISerializationCallbackReceiver
{
    [SerializeField]
    List<TKey> keys = new List<TKey>();

    [SerializeField]
    List<TValue> values = new List<TValue>();

    public void OnBeforeSerialize()
    {
        Debug.Log(String.Format("SERIALIZE: About to serialize {0} with {1} keys.", GetHashCode(), Count));

        keys.Clear();
        values.Clear();

        foreach (var kvp in this)
        {
            keys.Add(kvp.Key);
            values.Add(kvp.Value);
        }
        Debug.Log(String.Format("SERIALIZE: Finished serializing {0} with {1} keys.", GetHashCode(), Count));
    }

    public void OnAfterDeserialize()
    {
        Debug.Log(String.Format("SERIALIZE: About to deserialize {0} with {1} keys.", GetHashCode(), keys.Count));

        this.Clear();

        // Lists of different length mean a key or value type did not serialize. The dictionary is
        // left empty and an exception is thrown.
        if (keys.Count != values.Count)
        {
            throw new Exception(String.Format(
                "there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));
        }

        for (int i = 0; i < keys.Count; i++)
        {
            // Add throws on a repeated key, so duplicate keys in the lists stop the rebuild
            // partway.
            this.Add(keys[i], values[i]);
        }
        Debug.Log(String.Format("SERIALIZE: Finished deserializing {0} with {1} keys.", GetHashCode(), keys.Count));
    }
}
