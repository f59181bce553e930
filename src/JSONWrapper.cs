/*
 * Wraps a dictionary tree, either decoded from JSON text by MiniJSON or passed in directly, and
 * gives typed reads and writes by key. Put methods insert a key or overwrite it, turning encodable
 * objects and lists into plain dictionaries and ArrayLists. Get methods that take a ref return
 * false when the wrapper is invalid or the key is missing, and the Get* methods with a default
 * fall back to it. Types implementing IJSONEntity read themselves from a JSONWrapper, and nested
 * objects reach them as wrappers around sub-dictionaries. Factories registered by a "__type" tag
 * let GetList and Get build the concrete entity class, and ToString encodes the tree back to text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/**
 * Simple interface to convert object to JSON.
 */
public interface IJSONEncodable
{
    /// <summary>
    /// Must return JSON text that MiniJSON.jsonDecode can read, since Put stores the decoded form
    /// of this result.
    /// </summary>
    string ConvertToJSON();
}

/*
 * Interface to populate object from JSON.
 */
public interface IJSONEntity
{
    /// <summary>
    /// Called with a wrapper around this object's node; implementations read their own keys from
    /// it.
    /// </summary>
    void PopulateFromJSON(JSONWrapper json);
}

/**
 * Simple wrapper over the Dictionary JSON object.
 * Helps in reading and in conversion to and from server data.
 */
public class JSONWrapper : IJSONEncodable, IJSONEntity
{
    /// <summary>
    /// Null after a failed parse. Every Get checks IsValid first, but the Put methods use data
    /// directly and so need a valid wrapper.
    /// </summary>
    public System.Collections.IDictionary data;

    public JSONWrapper()
        : this("{}")
    {

    }

    public JSONWrapper(System.Collections.IDictionary json)
    {
        data = json;
    }

    /// <summary>
    /// When MiniJSON reports that the last decode failed, data is cleared to null and IsValid
    /// returns false.
    /// </summary>
    public JSONWrapper(string json)
    {
        data = (System.Collections.IDictionary)MiniJSON.jsonDecode(json);
        data = MiniJSON.lastDecodeSuccessful() ? data : null;
    }

    public delegate IJSONEntity GetDefaultEntity();
    /// <summary>
    /// Static, so every wrapper shares these registrations. AddFactory uses Dictionary.Add, so
    /// registering the same key twice throws ArgumentException.
    /// </summary>
    private static Dictionary<string, GetDefaultEntity> factorys = new Dictionary<string, GetDefaultEntity>();

    public static void AddFactory(string key, GetDefaultEntity factory)
    {
        factorys.Add(key, factory);
    }

    public bool IsValid()
    {
        return data != null;
    }



    #region PUT
    public void Put(string name, float target)
    {
        if (data.Contains(name))
            data[name] = target;
        else
            data.Add(name, target);
    }

    public void Put(string name, long target)
    {
        if (data.Contains(name))
            data[name] = target;
        else
            data.Add(name, target);
    }

    public void Put(string name, bool target)
    {
        if (data.Contains(name))
            data[name] = target;
        else
            data.Add(name, target);
    }

    public void Put(string name, int target)
    {
        if (data.Contains(name))
            data[name] = target;
        else
            data.Add(name, target);
    }

    /// <summary>
    /// A null string is ignored, and any existing value under name stays unchanged.
    /// </summary>
    public void Put(string name, string target)
    {
        if (target == null) return;
        if (data.Contains(name))
        {
            data[name] = target;
        }
        else
        {
            data.Add(name, target);
        }
    }

    /// <summary>
    /// Encodes target to text and decodes it again, so the stored value is a plain dictionary tree,
    /// a snapshot of target taken at this call.
    /// </summary>
    public void Put(string name, IJSONEncodable target)
    {
        if (target == null) return;
        if (data.Contains(name))
            data[name] = MiniJSON.jsonDecode(target.ConvertToJSON());
        else
            data.Add(name, MiniJSON.jsonDecode(target.ConvertToJSON())); //Assumes that this inherits from JSONEncodable
    }

    public void Put<T>(string name, List<T> target) where T : IJSONEncodable
    {
        ArrayList list = new ArrayList();
        target.ForEach(obj => { list.Add(MiniJSON.jsonDecode(obj.ConvertToJSON())); });

        if (data.Contains(name))
            data[name] = list;
        else
            data.Add(name, list);
    }

    public void PutEnumList<U>(string name, List<U> target)
    {
        ArrayList list = new ArrayList();
        // Each element is stored as its name, as GetEnumList reads it back.
        target.ForEach(obj => { list.Add(obj.ToString()); });

        if (data.Contains(name))
            data[name] = list;
        else
            data.Add(name, list);
    }

    public void Put(string name, int[] target)
    {
        ArrayList list = new ArrayList();
        foreach (int o in target)
        {
            list.Add(o);
        }

        if (data.Contains(name))
            data[name] = list;
        else
            data.Add(name, list);
    }

    /// <summary>
    /// Flattened row by row into one list, losing the dimensions: a 2x3 array is stored as six
    /// entries in the order [0,0], [0,1], [0,2], [1,0], [1,1], [1,2].
    /// </summary>
    public void Put<T>(string name, T[,] target) where T : IJSONEncodable
    {
        ArrayList list = new ArrayList();
        for (int i = 0; i < target.GetLength(0); i++)
        {
            for (int j = 0; j < target.GetLength(1); j++)
            {
                list.Add(MiniJSON.jsonDecode(target[i, j].ConvertToJSON()));
            }
        }

        if (data.Contains(name))
            data[name] = list;
        else
            data.Add(name, list);
    }


    public void Put(string name, List<int> target)
    {
        ArrayList list = new ArrayList();
        target.ForEach(obj => { list.Add(obj); });

        if (data.Contains(name))
            data[name] = list;
        else
            data.Add(name, list);
    }

    #endregion

    #region GET
    /// <summary>
    /// Parses the value's text, so a stored bool or the string "true" both succeed. On failure
    /// TryParse still writes false into target.
    /// </summary>
    public bool Get(string name, ref bool target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        return Boolean.TryParse(data[name].ToString(), out target);
    }

    /// <summary>
    /// T must be an enum type, or Enum.GetValues throws. Names are matched case-sensitively: with
    /// the default Blue, the stored text "Red" gives Red, while "red" gives Blue.
    /// </summary>
    public T GetEnum<T>(string name, T defaultVal)
    {
        string val = GetString(name, defaultVal.ToString());

        foreach (Enum item in Enum.GetValues(typeof(T)))
        {
            if (item.ToString() == val)
            {
                return (T)Enum.Parse(typeof(T), item.ToString());
            }
        }

        return defaultVal;
    }

    /// <summary>
    /// The ref Get methods overwrite target even when parsing fails, so this method and the other
    /// defaulted getters restore defaultVal whenever Get returns false.
    /// </summary>
    public bool GetBool(string name, bool defaultVal)
    {
        bool target = defaultVal;
        if (!Get(name, ref target))
            target = defaultVal;

        return target;
    }

    /// <summary>
    /// A stored null gives a null string and still returns true; other values are turned to text
    /// and passed through DecodeHtmlChars.
    /// </summary>
    public bool Get(string name, ref string target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        target = data[name] == null ? null : data[name].ToString().DecodeHtmlChars();

        return true;
    }

    public string GetString(string name)
    {
        return GetString(name, string.Empty);
    }

    public string GetString(string name, string defaultVal)
    {
        string target = defaultVal;
        if (!Get(name, ref target))
            target = defaultVal;

        return target;
    }

    public bool Get(string name, ref int target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        // Works on the text form of the value: a stored 3.5 becomes "3.5", fails Int32.TryParse,
        // and the method returns false.
        return Int32.TryParse(data[name].ToString(), out target);
    }

    /// <summary>
    /// Returns null when the wrapper is invalid or the key is missing. Otherwise the value must be
    /// a dictionary.
    /// </summary>
    public JSONWrapper GetJson(string name)
    {
        JSONWrapper target = new JSONWrapper();

        if (!Get(name, ref target))
            target = null;

        return target;
    }

    public int GetInt(string name)
    {
        return GetInt(name, 0);
    }

    public int GetInt(string name, int defaultVal)
    {
        int target = defaultVal;
        if (!Get(name, ref target))
            target = defaultVal;

        return target;
    }

    public bool Get(string name, ref long target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        return Int64.TryParse(data[name].ToString(), out target);
    }

    public long GetLong(string name, long defaultVal)
    {
        long target = defaultVal;
        if (!Get(name, ref target))
            target = defaultVal;

        return target;
    }

    public bool Get(string name, ref double target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        return Double.TryParse(data[name].ToString(), out target);
    }

    public bool Get(string name, ref float target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        return float.TryParse(data[name].ToString(), out target);
    }

    public bool Get(string name, ref decimal target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        return Decimal.TryParse(data[name].ToString(), out target);
    }

    public float GetFloat(string name, float defaultVal)
    {
        float target = defaultVal;
        if (!Get(name, ref target))
            target = defaultVal;

        return target;
    }

    /// <summary>
    /// The value must be an ArrayList. Elements that are not dictionaries still produce wrappers,
    /// but with null data, so their IsValid returns false.
    /// </summary>
    public bool Get(string name, ref List<JSONWrapper> target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        ArrayList list = (ArrayList)data[name];

        target = new List<JSONWrapper>();

        for (int i = 0; i < list.Count; i++)
            target.Add(new JSONWrapper(list[i] as System.Collections.IDictionary));

        return true;
    }

    /// <summary>
    /// Entries that match no enum name are dropped, so the result can be shorter than the source:
    /// ["A","Z"] read into an enum with members A and B gives [A].
    /// </summary>
    public bool GetEnumList<T>(string name, ref List<T> target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        ArrayList list = (ArrayList)data[name];

        target = new List<T>();

        for (int i = 0; i < list.Count; i++)
        {
            foreach (Enum item in Enum.GetValues(typeof(T)))
            {
                if (item.ToString() == list[i].ToString())
                {
                    target.Add((T)Enum.Parse(typeof(T), item.ToString()));
                }

            }
        }

        return true;
    }

    public bool Get(string name, ref List<string> target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        ArrayList list = (ArrayList)data[name];

        target = new List<string>();

        for (int i = 0; i < list.Count; i++)
            target.Add((string)(list[i]));

        return true;
    }

    public bool Get(string name, ref List<int> target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        ArrayList list = (ArrayList)data[name];

        target = new List<int>();

        // Uses Parse rather than TryParse, so a single non-numeric entry throws FormatException.
        for (int i = 0; i < list.Count; i++)
            target.Add(Int32.Parse(list[i].ToString()));

        return true;
    }

    public bool Get(string name, ref List<float> target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        ArrayList list = (ArrayList)data[name];

        target = new List<float>();

        for (int i = 0; i < list.Count; i++)
            target.Add(float.Parse(list[i].ToString()));

        return true;
    }

    /// <summary>
    /// The new wrapper shares the same dictionary, so a Put on the child changes this wrapper's
    /// tree as well.
    /// </summary>
    public bool Get(string name, ref JSONWrapper target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        target = new JSONWrapper((System.Collections.IDictionary)data[name]);

        return true;
    }

    /// <summary>
    /// Fills the existing target in place; it is not created here, so it must already be an
    /// instance.
    /// </summary>
    public bool Get<T>(string name, ref T target) where T : IJSONEntity
    {
        JSONWrapper n = null;

        // Get Node
        if (Get(name, ref n))
        {

            target.PopulateFromJSON(n);


            return true;
        }
        return false;
    }

    /// <summary>
    /// target is passed by value, so for a struct T only a copy is filled and the caller sees no
    /// change.
    /// </summary>
    public bool Get<T>(string name, T target) where T : IJSONEntity
    {
        JSONWrapper n = null;

        // Get Node
        if (Get(name, ref n))
        {

            target.PopulateFromJSON(n);


            return true;
        }
        return false;
    }

    /// <summary>
    /// Appends to target, keeping any existing entries, so target must not be null. A "_t" entry
    /// names the concrete type through Type.GetType. That type must be non-abstract and assignable
    /// to T, or InvalidCastException is thrown; without the entry a plain T is created.
    /// </summary>
    public bool Get<T>(string name, ref List<T> target) where T : IJSONEntity,new()
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        List<JSONWrapper> list = new List<JSONWrapper>();

        if (Get(name, ref list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                T v;

                string type = list[i].GetString("_t", string.Empty);

                if (type.Length > 0)
                {
                    Type t = System.Type.GetType(type);
                    if (t == null || t.IsAbstract || !typeof(T).IsAssignableFrom(t))
                        throw new InvalidCastException("Type '" + type + "' cannot be used as " + typeof(T).FullName);
                    v = (T)Activator.CreateInstance(t);
                }
                else
                    v = default(T) == null ? Activator.CreateInstance<T>() : default(T);

                v.PopulateFromJSON(list[i]);
                target.Add(v);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds a new array of t with one new, filled instance per entry, and returns null when the
    /// key is missing.
    /// </summary>
    public IJSONEntity[] Get(string name, Type t)
    {
        if (!IsValid() || !data.Contains(name))
            return null;

        List<JSONWrapper> list = new List<JSONWrapper>();

        if (Get(name, ref list))
        {
            int count = list.Count;
            IJSONEntity[] arr = Array.CreateInstance(t, count) as IJSONEntity[];
            for (int i = 0; i < count; i++)
            {
                arr[i] = Activator.CreateInstance(t) as IJSONEntity;
                arr[i].PopulateFromJSON(list[i]);
            }
            return arr;
        }

        return null;
    }

    /// <summary>
    /// Fills the existing elements in place and only when the lengths match. On a mismatch it
    /// returns false and leaves every element unchanged.
    /// </summary>
    public bool Get(string name, ref IJSONEntity[] target)
    {

        if (!IsValid() || !data.Contains(name))
            return false;

        List<JSONWrapper> list = new List<JSONWrapper>();

        // Get Node
        if (Get(name, ref list))
        {
            int count = list.Count;
            if (count == target.Length)
            {
                for (int i = 0; i < count; i++)
                {
                    target[i].PopulateFromJSON(list[i]);

                }
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Copies into the caller's array, which needs at least as many slots as the list has entries.
    /// Any extra slots keep their old values.
    /// </summary>
    public bool Get(string name, ref int[] target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        List<int> list = new List<int>();

        if (Get(name, ref list))
        {
            for (int i = 0; i < list.Count; i++)
            {

                target[i] = list[i];
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fills the existing elements in place, so target needs at least as many non-null elements as
    /// the list has entries.
    /// </summary>
    public bool Get<T>(string name, ref T[] target) where T : IJSONEntity, new()
    {



        if (!IsValid() || !data.Contains(name))
            return false;

        List<JSONWrapper> list = new List<JSONWrapper>();

        // Get Node
        if (Get(name, ref list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                T v = target[i];

                v.PopulateFromJSON(list[i]);

            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Creates and fills a new T, returning default(T) when the key is missing.
    /// </summary>
    public T Get<T>(string name) where T : IJSONEntity,new()
    {
        JSONWrapper n = null;

        // Get Node
        if (Get(name, ref n))
        {
            T target = default(T) == null ? Activator.CreateInstance<T>() : default(T);
            target.PopulateFromJSON(n);

            return target;
        }
        return default(T);
    }

    IDictionary GetObject(string key)
    {
        if (!IsValid() || !data.Contains(key))
            return null;

        return (IDictionary)data[key];
    }

    ArrayList GetList(string key)
    {
        if (!IsValid() || !data.Contains(key))
            return null;

        return (ArrayList)data[key];
    }

    /// <summary>
    /// The factory lookups read the "__type" key, while Get&lt;T&gt;(name, ref List&lt;T&gt;) reads
    /// "_t".
    /// </summary>
    string GetCustomType(IDictionary obj)
    {
        if (obj.Contains("__type"))
            return (string)obj["__type"];
        else
            return null;
    }

    public T Get<T>(string name, Dictionary<string, GetDefaultEntity> factorys) where T : IJSONEntity
    {
        if (!IsValid() || !data.Contains(name))
            return default(T);

        IDictionary obj = GetObject(name);

        if (obj == null)
            return default(T);

        return ToCustomeType<T>(obj, factorys);
    }

    /// <summary>
    /// Looks up the factory by obj's "__type" tag. If none is registered for the tag, default(T) is
    /// returned and obj is never read. The cast to T throws if the factory builds an object of
    /// another type.
    /// </summary>
    T ToCustomeType<T>(IDictionary obj, Dictionary<string, GetDefaultEntity> factorys) where T : IJSONEntity
    {
        string t = GetCustomType(obj) ?? string.Empty;

        GetDefaultEntity de = factorys.ContainsKey(t) ? factorys[t] : null;
        if (de == null) return default(T);

        IJSONEntity ret = de();
        ret.PopulateFromJSON(new JSONWrapper(obj));

        return (T)ret;
    }

    /// <summary>
    /// Every element must be a dictionary; each one is read into a new T.
    /// </summary>
    public List<T> GetList<T>(string name) where T : IJSONEntity,new()
    {
        if (!IsValid() || !data.Contains(name))
            return null;

        ArrayList objList = GetList(name);
        if (objList == null)
            return null;

        List<T> ret = new List<T>();

        int count = objList.Count;
        for (int i = 0; i < count; i++)
        {
            T item = default(T) == null ? Activator.CreateInstance<T>() : default(T);
            item.PopulateFromJSON(new JSONWrapper((IDictionary)objList[i]));
            if(item != null)
                ret.Add(item);
        }

        return ret;
    }
     
    /// <summary>
    /// Builds each element through the factories, and any element whose tag has no factory is left
    /// out. For example, three tagged objects with only two tags registered can yield a shorter
    /// list.
    /// </summary>
    public List<T> GetList<T>(string name, Dictionary<string, GetDefaultEntity> factorys) where T : IJSONEntity
    {
        if (!IsValid() || !data.Contains(name))
            return null;

        ArrayList objList = GetList(name);

        if (objList == null)
            return null;

        List<T> ret = new List<T>();

        int count = objList.Count;
        for (int i = 0; i < count; i++)
        {
            T item = ToCustomeType<T>((IDictionary)objList[i], factorys);
            if(item != null)
                ret.Add(item);
        }
        
        return ret;
    }


    #endregion

    public override string ToString()
    {
        return MiniJSON.jsonEncode(data);
    }

    public static string JSONEncode(string target)
    {
        return MiniJSON.jsonEncode(target);
    }

    #region Interface IJSONEncodable Implementation
    public string ConvertToJSON()
    {
        return ToString();
    }
    #endregion

    #region Interface IJSONEntity Implementation
    /// <summary>
    /// Shares the other wrapper's dictionary instead of copying it, so later changes through either
    /// wrapper are seen by both.
    /// </summary>
    public void PopulateFromJSON(JSONWrapper json)
    {
        this.data = json.data;
    }
    #endregion

    /// <summary>
    /// Follows the string constructor, so callers should check IsValid on the result.
    /// </summary>
    public static implicit operator JSONWrapper(String json)
    {
        return new JSONWrapper(json);
    }

    /*
     * You can do either -
     
        NO :      JSONWrapper json = new JSONWrapper(worldJSON);
        YES :     JSONWrapper json = worldJSON;
     
     */
}
