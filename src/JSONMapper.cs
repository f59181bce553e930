/*
 * Converts between objects and Hashtable/IDictionary trees by reflection. Only public properties
 * and fields carrying a JSONAttribute are read or written, and properties are handled before
 * fields. ToJSON reads each marked member and passes its value to UnMap, which picks a
 * representation and adds it to the result table, calling back into ToJSON for nested objects.
 * FromJSON works the other way: it writes each marked member from the dictionary entry with the
 * same name, creating nested objects and lists and recursing into them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Reflection;
using System.Collections.Generic;

public class JSONMapper
{
    /// <summary>
    /// Adds one member's value to target under fieldName, choosing the form by the declared
    /// fieldType rather than the runtime type. Enums become their names, List&lt;&gt; members
    /// become an ArrayList, other classes become nested Hashtables, and string, int and float
    /// values are stored as they are. Hashtable.Add throws if fieldName is already a key.
    /// </summary>
    static void UnMap(Hashtable target, object item, object fieldValue, string fieldName, Type fieldType)
    {
        // A null value adds no key at all, so FromJSON later sees the name as missing and sets the
        // member to null.
        if (fieldValue == null)
            return;

        // Stored as the enum name: a member holding Color.Red is stored as the string "Red".
        if (fieldType.IsEnum)
        {
            target.Add(fieldName, fieldValue.ToString());
            return;
        }

        // Only List<> is mapped; any other generic type reaches the return below without adding a
        // key.
        if (fieldType.IsGenericType)
        {
            if (fieldType.GetGenericTypeDefinition() == typeof(List<>))
            {
                ArrayList list = new  ArrayList();
                foreach (object l in (fieldValue as ICollection) )

                {
                    // Strings and primitives such as int are added as they are; other elements are
                    // mapped with ToJSON, as objects with marked members.
                    list.Add(l is string || l.GetType().IsPrimitive ? l : ToJSON(l));
                }

                target.Add(fieldName, list);

            }
            return;
        }

        // Nested objects recurse through ToJSON. String is excluded here because it is a class but
        // must fall through to the switch.
        if (fieldType.IsClass && fieldType != typeof(string))
        { 
            target.Add(fieldName, ToJSON(fieldValue));
            return;
        }
          
        // Type.Name gives "Int32" and "Single" for int and float. Other value types, such as bool
        // or double, match no case and add no key.
        switch (fieldType.Name.ToLower())
        {
            case "string": 
                target.Add(fieldName, (string)fieldValue);
                break;
            case "int32":
            case "int":
                target.Add(fieldName, (int)fieldValue);
                break;
            case "float":
            case "single":
                target.Add(fieldName, (float)fieldValue);
                break;

        }
        

    }     

    /// <summary>
    /// Fills item in place from json by matching each marked member's name to a key. The value
    /// found at that key decides how the member is built. Nested classes and List&lt;&gt; elements
    /// recurse through this method, and their types need parameterless constructors for
    /// Activator.CreateInstance.
    /// </summary>
    public static void FromJSON(IDictionary json, object item)
    {
        foreach (PropertyInfo pi in item.GetType().GetProperties())
        {
            bool jsonProp = false;
            foreach (object att in pi.GetCustomAttributes(true))
            {
                // The exact type is compared, so an attribute that derives from JSONAttribute does
                // not mark a member.
                if (att.GetType() == typeof(JSONAttribute))
                {
                    jsonProp = true;
                    break;
                }
            }
            if(!jsonProp) continue;
			// A marked member whose name is absent from json is set to null rather than left as it
			// was.
			if (!json.Contains(pi.Name))
			{
                pi.SetValue(item, null, null);
				continue;
			}
            // Generic members other than List<> are logged and skipped, keeping their current
            // value.
            if (pi.PropertyType.IsGenericType)
            {
                Debug.Log("generic found" + pi.PropertyType.GetGenericTypeDefinition());
                if (pi.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList list = Activator.CreateInstance(pi.PropertyType) as IList;

                    // The entry must be an ArrayList; the cast throws for any other value.
                    foreach (object o in (ArrayList)json[(pi.Name)])
                    {
                        // A string or number entry is converted to the element type; every other
                        // element gets a new instance of the element type, which needs a
                        // parameterless constructor, and non-dictionary entries stay as that
                        // default instance.
                        object child = o is IConvertible ? Convert.ChangeType(o, pi.PropertyType.GetGenericArguments()[0]) : Activator.CreateInstance(pi.PropertyType.GetGenericArguments()[0]);
                        if (o is IDictionary)
                            FromJSON((IDictionary)o, child);
                        list.Add(child);
                    }
                    pi.SetValue(item, list, null);
                }
                    
                continue;
            }
            // A fresh instance always replaces the current value. It is filled only when the entry
            // is a dictionary, so any other entry leaves the new instance with its constructor
            // defaults.
            if (pi.PropertyType.IsClass && pi.PropertyType != typeof(string))
            {
                object child = Activator.CreateInstance(pi.PropertyType);
                if (json[(pi.Name)] is IDictionary)
                    FromJSON((IDictionary)json[(pi.Name)], child);
                pi.SetValue(item, child, null);
                continue;
            }
            
            // These casts unbox, so the stored object must already be exactly a string, int or
            // float. A boxed double, for example, throws InvalidCastException for an int member.
            switch (pi.PropertyType.Name.ToLower())
            {
                case "string":                        
                    pi.SetValue(item, (string)json[(pi.Name)], null);
                    break;
                case "int32":
                case "int":
                    pi.SetValue(item, (int)json[(pi.Name)], null);
                    break;                    
                case "float":
				case "single":				
                    pi.SetValue(item, (float)json[(pi.Name)], null);
                    break;                
			}
        }
        // Fields follow the same rules as the properties above and are processed after them. The
        // two loops run independently, so a marked field and a marked property are each set from
        // their own key.
        foreach (FieldInfo fi in item.GetType().GetFields())
        {
            bool jsonProp = false;
            foreach (object att in fi.GetCustomAttributes(true))
            {
                if (att.GetType() == typeof(JSONAttribute))
                {
                    jsonProp = true;
                    break;
                }
            }
            if (!jsonProp) continue;
            if (!json.Contains(fi.Name))
			{
			    fi.SetValue(item, null);
                continue;
            }
				
            if (fi.FieldType.IsGenericType)
            {
                Debug.Log("generic found" + fi.FieldType.GetGenericTypeDefinition());
                if (fi.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList list = Activator.CreateInstance(fi.FieldType) as IList;
                    foreach (object o in (ArrayList)json[(fi.Name)])
                    {
                        object child = o is IConvertible ? Convert.ChangeType(o, fi.FieldType.GetGenericArguments()[0]) : Activator.CreateInstance(fi.FieldType.GetGenericArguments()[0]);
                        if (o is IDictionary)
                            FromJSON((IDictionary)o, child);
                        list.Add(child);
                    }
                    fi.SetValue(item, list);
                }

                continue;
            }
            if (fi.FieldType.IsClass && fi.FieldType != typeof(string))
            {
                object child = Activator.CreateInstance(fi.FieldType);
                if (json[(fi.Name)] is IDictionary)
                    FromJSON((IDictionary)json[(fi.Name)], child);
                fi.SetValue(item, child);
                continue;
            }
			
            switch (fi.FieldType.Name.ToLower())
            {
                case "string":
					fi.SetValue(item, (string)json[(fi.Name)]);
						break;
                case "int32":
                case "int":
                    fi.SetValue(item, (int)json[(fi.Name)]);
						break;                    
                case "float":
                case "single":				
                    fi.SetValue(item, (float)json[(fi.Name)]);
					break;               
			}
        }
    }

    public static T FromJSON<T>(IDictionary json) where T : new()
    {
		object item =  default(T);
		// default(T) is null only for reference types, so those get a new instance; value types
		// keep default(T), boxed once, so FromJSON fills the box that is returned.
		item = (item != null)? default(T) : Activator.CreateInstance<T>();
        FromJSON(json, item);
        return (T)item;
    }
    
     


    /// <summary>
    /// Builds a new Hashtable from the marked properties and then the marked fields of item. Each
    /// value is handed to UnMap, so null values and unsupported types produce no key.
    /// </summary>
    public static Hashtable ToJSON(object item)
    {
        Hashtable ret = new Hashtable();

        foreach (PropertyInfo pi in item.GetType().GetProperties())
        {
            foreach (object att in pi.GetCustomAttributes(true))
            {
                if (att.GetType() == typeof(JSONAttribute))
                {
                    UnMap(ret, item, pi.GetValue(item, null), pi.Name, pi.PropertyType);
                    // Stops at the first JSONAttribute, so a member is never mapped twice even if
                    // it carries several.
                    break;
                }
            }
        }

        foreach (FieldInfo fi in item.GetType().GetFields())
        {
            foreach (object att in fi.GetCustomAttributes(true))
            {
                if (att.GetType() == typeof(JSONAttribute))
                {
                     UnMap(ret, item, fi.GetValue(item), fi.Name, fi.FieldType);
                    break;
                }
            }
        }




        return ret;
    }

}
