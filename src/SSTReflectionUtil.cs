/*
 * Writes tunable values into fields and properties reached by reflection, starting from a static
 * member of a named type. SetPathThroughStaticMember resolves the type and its static member, and
 * SetPathThroughObject walks the remaining path one part at a time. SetFieldOrPropertyOnObject
 * records the member's old value in a shared revert list, then ApplySetterForValue converts the
 * provider's value to the member's type and writes it. RevertAllChanges restores every recorded
 * value, newest first, and empties the list, so callers revert before injecting again. Errors
 * along a path are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine;

public class SSTReflectionUtil
{
    public SSTReflectionUtil()
    {
    }

    /// <summary>
    /// Static and shared by every injection. Each entry captures one target and the value it held
    /// just before that write, and entries leave the list only in RevertAllChanges.
    /// </summary>
    static List<Action> revertCalls = new List<Action>();

    // fields of any access: the backing fields of properties are private and prefixed by _
    const BindingFlags BINDING_FLAGS_ANY_FIELD = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>
    /// Lookup order: indexed syntax, then a field of any access, then a public property, then a
    /// public method invoked with no arguments, then the same name with a leading underscore. For
    /// "speed" with no match, the second pass tries "_speed"; because that name starts with "_", a
    /// miss there returns null instead of recursing again.
    /// </summary>
    static object GetFieldOrProperty(object baseObject, string fieldOrPropertyName)
    {
        //// check if we're using an array or list
        if (fieldOrPropertyName.Contains("[") && fieldOrPropertyName.Contains("]"))
        {
            // we need to lookup using index
            return GetIndexedElementFromFieldOrProperty(baseObject, fieldOrPropertyName);
        }

        // When baseObject is a Type, the lookup runs on that type itself, which is how static
        // members are read; reflection ignores the target for static members.
        Type fieldType = baseObject is Type ? baseObject as Type : baseObject.GetType();
        var fieldInfo = fieldType.GetField(fieldOrPropertyName, BINDING_FLAGS_ANY_FIELD);

        if (fieldInfo != null)
        {
            return fieldInfo.GetValue(baseObject);
        }

        // Without binding flags, GetProperty and GetMethod search public members only.
        PropertyInfo propInfo = fieldType.GetProperty(fieldOrPropertyName);
        if (propInfo != null)
        {
            return propInfo.GetValue(baseObject, null);
        }

        MethodInfo methodInfo = fieldType.GetMethod(fieldOrPropertyName);
        if (methodInfo != null)
        {
            //provide baseObject as target we this call must be static
            return methodInfo.Invoke(baseObject, null);
        }

        //handle properties overriding private fields
        //backing fields of properties are prefixed by _
        //so try to find private field prepending _
        if (fieldOrPropertyName.StartsWith("_"))
        {
            return null;
        }

        return GetFieldOrProperty(baseObject, "_" + fieldOrPropertyName);
    }

    /// <summary>
    /// Returns the non-indexed part of the array or list
    /// </summary>
    /// <param name="baseObject"></param>
    /// <param name="fieldOrPropertyNameWithArrayIndexer"></param>
    /// <returns></returns>
    static object GetIndexedElementFromFieldOrProperty(object baseObject, string fieldOrPropertyNameWithArrayIndexer)
    {
        // split out the actual field name from the array index
        string[] baseFieldAndIndexParts = fieldOrPropertyNameWithArrayIndexer.Split('[');
        // For "grid[2][5]" the split gives "grid", "2]" and "5]". The loop strips each "]" and
        // indexes in turn, so it returns element [2][5] of nested arrays or lists. An index that
        // is not a number makes int.Parse throw.
        string baseFieldName = baseFieldAndIndexParts[0];

        // get the field that we're going to index over
        object arrayOrList = GetFieldOrProperty(baseObject, baseFieldName);

        object lastValue = null;
        // go through all arrays - in the case were it is an array of arrays
        for (int i = 1; i < baseFieldAndIndexParts.Length; i++)
        {
            string indexString = baseFieldAndIndexParts[i].Replace("]", string.Empty);
            int index = int.Parse(indexString);
            arrayOrList = GetIndexedElement(arrayOrList, index);
            lastValue = arrayOrList;
        }
        return lastValue;
    }

    /// <summary>
    /// Handles arrays and List&lt;T&gt; only, reading lists through their Item indexer; any other
    /// collection yields null.
    /// </summary>
    static object GetIndexedElement(object arrayOrList, int index)
    {
        Type objectType = arrayOrList.GetType();
        if (objectType.IsArray)
        {
            return ((Array) arrayOrList).GetValue(index);
        }
        else if (objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof (List<>))
        {
            return arrayOrList.GetType().GetProperty("Item").GetValue(arrayOrList, new object[] {index});
        }
        else
        {
            return null;
        }
    }

    // This method does NOT assume the string starts with a non-static member.
    public static bool SetPathThroughStaticMember(IValueProvider valueProvider, string key, string[] originalFullPath,
        Assembly executingAssembly = null)
    {
        // The original path is kept for the error log, because fullPath is shortened as each part
        // is consumed. For "Cls", "Settings", "speed", the code resolves type Cls, reads its
        // static member Settings, then sets speed on that object.
        string[] fullPath = originalFullPath;

        bool success = false;

        try
        {
            // At least three parts are needed: the type name, the static member, and the member to
            // set.
            if (fullPath.Length < 3)
            {
                Debug.LogError("Must pass at least 3 path parameters");
                return false;
            }

            // It either belongs to the passed in assembly, or assume it is in the executing assembly.
            Assembly assembly = executingAssembly ?? Assembly.GetExecutingAssembly();

            // first get the class type - we don't need to get instance of it - since we're reading a static field
            Type classType = assembly.GetType(fullPath[0]);

            // prune the first item in the path since we've already parsed it
            fullPath = TrimFirst(fullPath);

            // next get the object containing the property
            // this is probably a field/static member of the class - 
            object objectOfProperty = GetFieldOrProperty(classType, fullPath[0]);

            // prune the first item in the path since we've already parsed it
            fullPath = TrimFirst(fullPath);

            // A static member that is missing or null ends here and goes to the catch. The type
            // name must be namespace-qualified for Assembly.GetType. An unknown name gives a null
            // type, which fails inside GetFieldOrProperty and is logged the same way.
            if (objectOfProperty == null)
            {
                throw new Exception(); //just catch and throw detailed log
            }

            // SetPathThroughObject catches and logs its own errors, so only failures in resolving
            // the type and static member reach the catch below.
            success = SetPathThroughObject(valueProvider, key, fullPath, objectOfProperty);
        }
        catch (Exception e)
        {
            // For "Cls", "Settings", "speed", the log shows "Cls:Settings:speed:", with a trailing
            // colon.
            string pathString = string.Empty;
            foreach (string seg in originalFullPath)
            {
                pathString += seg + ":";
            }

            Debug.LogError("SST Error - problem injecting value into path " + pathString + ", got error: " +
                           e.ToString() + ", message:" + e.Message);
        }

        return success;
    }

    /// <summary>
    /// Reads each path part except the last as a member of the current object, then sets the last
    /// part on the object reached. For "a", "b[1]", "c", it reads a, then element 1 of b, then sets
    /// c on that element. A one-part path sets that member directly on the start object. The method
    /// returns false only when an exception is thrown, for example on an empty path or a null
    /// intermediate object. It returns true in every other case, including when no matching member
    /// exists.
    /// </summary>
    public static bool SetPathThroughObject(IValueProvider valueProvider, string key, string[] path,
        object objectToStartFrom)
    {
        string pathText = string.Join(":", path);

        try
        {
            object currentLevelObject = objectToStartFrom;

            int pathIdx = 0;
            string fieldToSet = path[0];
            while (pathIdx < path.Length - 1)
            {
                currentLevelObject = GetFieldOrProperty(currentLevelObject, fieldToSet);
                pathIdx++;
                fieldToSet = path[pathIdx];
            }

            string fieldOrPropertyName = fieldToSet;

            SetFieldOrPropertyOnObject(valueProvider, key, fieldOrPropertyName, currentLevelObject);

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("SST Error - problem injecting value into path " + pathText + ", got error: " +
                           e.ToString() + ", message:" + e.Message);

            return false;
        }
    }

    /// <summary>
    /// Tries a field of any access first, then a public property, then retries once with a leading
    /// underscore; an underscore name with no match returns without any change. The current value
    /// is read before any write, so the revert action restores what the member held at this call. A
    /// getter for the current value is also passed on, so the typed lookups can use it as their
    /// default.
    /// </summary>
    static void SetFieldOrPropertyOnObject(IValueProvider valueProvider, string key, string fieldOrPropertyName,
        object objectValue)
    {
        Type typeOfObjectToModify = objectValue.GetType();
        Action<object> boundSetter;
        Type typeToSet;

        Func<object> fieldOrPropertyGetter;
        Action revertCall;
        if (typeOfObjectToModify.GetField(fieldOrPropertyName, BINDING_FLAGS_ANY_FIELD) != null) // if there's a matching field
        {
            var fieldToSetInfo = typeOfObjectToModify.GetField(fieldOrPropertyName, BINDING_FLAGS_ANY_FIELD);
            typeToSet = fieldToSetInfo.FieldType;

            object originalValue = fieldToSetInfo.GetValue(objectValue);

            boundSetter = (obj) => fieldToSetInfo.SetValue(objectValue, obj);
            fieldOrPropertyGetter = () => fieldToSetInfo.GetValue(objectValue);
            revertCall = () => { fieldToSetInfo.SetValue(objectValue, originalValue); };
        }
        else if (typeOfObjectToModify.GetProperty(fieldOrPropertyName) != null) // if there's a matching property
        {
            var propertyToSet = typeOfObjectToModify.GetProperty(fieldOrPropertyName);
            typeToSet = propertyToSet.PropertyType;
            object originalValue = propertyToSet.GetValue(objectValue, null);

            boundSetter = (obj) => propertyToSet.SetValue(objectValue, obj, null);
            fieldOrPropertyGetter = () => propertyToSet.GetValue(objectValue, null);
            revertCall = () => { propertyToSet.SetValue(objectValue, originalValue, null); };
        }

        //handle properties overriding private fields
        //backing fields of properties are prefixed by _
        //so try to find private field prepending _
        else if (fieldOrPropertyName.StartsWith("_"))
        {
            return;
        }
        else
        {
            SetFieldOrPropertyOnObject(valueProvider, key, "_" + fieldOrPropertyName, objectValue);
            return;
        }

        // The revert action is recorded before the write is attempted, so it stays in the list
        // even if ApplySetterForValue leaves the member unchanged or throws.
        revertCalls.Add(revertCall);
        ApplySetterForValue(boundSetter, typeToSet, valueProvider, key, fieldOrPropertyGetter);
    }

    /// <summary>
    /// Chooses the conversion by the member's declared type. For string, int, float and bool, it
    /// reads the matching typed value, using the member's current value as the default; an int
    /// field holding 5 with no key set is therefore written back as 5. Arrays and List&lt;T&gt; are
    /// parsed from a comma-separated string. Any other type must offer a public static FromString
    /// that takes the string value.
    /// </summary>
    static void ApplySetterForValue(Action<object> setter, Type typeToSet, IValueProvider valueProvider, string key,
        Func<object> fieldOrPropertyGetter)
    {
        /*
        * Here's the trick: .NET doesn't seem to have an easy way to convert/Box a primitive of arbitrary type into an object,
        * at least not that I found.
        * So we'll just have a list of standard value types where we first fetch the type-specific SST value
        * and then pass it as a generic object into the provided setter delegate which will
        * pass it as object parameter to our setter method that takes care of setting the value on the actual class instance.
        */
        const BindingFlags BINDING_FLAGS_PUBLIC_FIELD_OR_PROPERTY = BindingFlags.Public | BindingFlags.Static;
        if (typeToSet == typeof (string))
        {
            setter(valueProvider.GetStringProperty(key, (string) fieldOrPropertyGetter()));
        }
        else if (typeToSet == typeof (int))
        {
            setter(valueProvider.GetIntProperty(key, (int) fieldOrPropertyGetter()));
        }
        else if (typeToSet == typeof (float))
        {
            setter(valueProvider.GetFloatProperty(key, (float) fieldOrPropertyGetter()));
        }
        else if (typeToSet == typeof (bool))
        {
            setter(valueProvider.GetBoolProperty(key, (bool) fieldOrPropertyGetter()));
        }
        else if (typeToSet.IsArray)
        {
            ApplySetterForArrayValue(setter, typeToSet, valueProvider, key, fieldOrPropertyGetter);
        }
        else if (typeToSet.IsGenericType && typeToSet.GetGenericTypeDefinition() == typeof (List<>))
        {
            ApplySetterForListValue(setter, typeToSet, valueProvider, key, fieldOrPropertyGetter);
        }
        /*
         * else try to find a static method provided by the type itself
         * forming the convention:
         * public static object FromString(string value)
         */
        else if (typeToSet.GetMethod("FromString", BINDING_FLAGS_PUBLIC_FIELD_OR_PROPERTY) != null)
        {
            // A missing key passes null to FromString, and whatever that method returns is
            // written, including null.
            object valueOwnedByFoundType =
                typeToSet.GetMethod("FromString", BINDING_FLAGS_PUBLIC_FIELD_OR_PROPERTY)
                    .Invoke(null, new object[] {valueProvider.GetStringProperty(key, null)});
            setter(valueOwnedByFoundType);
        }
        else
        {
            // A type with none of these conversions is logged and left unchanged.
            Debug.LogError("Type " + typeToSet.ToString() +
                           " does not provide a static FromString method, could not convert string value");
        }
    }

    /**
     * Gets the string value for the key and parse as a CSV, comma separated. This value should produce an array for Arrays and Lists.
     *
     */

    public static void ApplySetterForArrayValue(Action<object> setter, Type typeToSet, IValueProvider valueProvider,
        string key, Func<object> fieldOrPropertyGetter)
    {
        const BindingFlags FLAGS_PUBLIC_STATIC = BindingFlags.Public | BindingFlags.Static;
        
        Type typeOfArrayElement = typeToSet.GetElementType();
        object ultimateArrayObject = null;

        // A null or empty string leaves the array unchanged; the current value is not used as a
        // default here. For an int[] member, "1, 2,3" becomes {1, 2, 3} after each part is
        // trimmed. A part that does not parse throws; when the call comes through
        // SetPathThroughObject, that exception is caught and logged there.
        string stringValueFromServer = valueProvider.GetStringProperty(key, null);
        if (String.IsNullOrEmpty(stringValueFromServer))
        {
            return; // nothing updated in remote configuration
        }
        string[] stringValueArrayFromServer = stringValueFromServer.Split(',');

        if (typeOfArrayElement == typeof (string))
        {
            throw new Exception("String arrays are not implemented in SSTReflectionUtil");
        }
        //handle primitive types
        else if (typeOfArrayElement == typeof (int))
        {
            int[] ultimateArray = new int[stringValueArrayFromServer.Length];

            for (int arrayIdx = 0; arrayIdx < stringValueArrayFromServer.Length; arrayIdx++)
            {
                ultimateArray[arrayIdx] = int.Parse(stringValueArrayFromServer[arrayIdx].Trim());
            }
            ultimateArrayObject = ultimateArray;
        }
        //handle primitive types
        else if (typeOfArrayElement == typeof (float))
        {
            float[] ultimateArray = new float[stringValueArrayFromServer.Length];

            for (int arrayIdx = 0; arrayIdx < stringValueArrayFromServer.Length; arrayIdx++)
            {
                // Floats parse with the invariant culture, so a '.' decimal point is read the same
                // under every device locale.
                ultimateArray[arrayIdx] = float.Parse(stringValueArrayFromServer[arrayIdx].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }
            ultimateArrayObject = ultimateArray;
        }
        else if (typeOfArrayElement == typeof (bool))
        {
            bool[] ultimateArray = new bool[stringValueArrayFromServer.Length];

            for (int arrayIdx = 0; arrayIdx < stringValueArrayFromServer.Length; arrayIdx++)
            {
                // bool.Parse accepts only "true" or "false", in any letter case, so a part such as
                // "1" throws.
                ultimateArray[arrayIdx] = bool.Parse(stringValueArrayFromServer[arrayIdx].Trim());
            }

            ultimateArrayObject = ultimateArray;
        }
        //handle our custom types
        else
        {
            // Other element types must offer a public static ArrayFromString. It receives the
            // whole unsplit string, not the comma-separated parts, and its result is written as
            // is.
            var methodInfo = typeToSet.GetElementType().GetMethod("ArrayFromString", FLAGS_PUBLIC_STATIC);
            if (methodInfo != null)
            {
                var valueFromServerString = valueProvider.GetStringProperty(key, null);
                ultimateArrayObject = methodInfo.Invoke(null, new object[] { valueFromServerString });
            }
            else
            {
                Debug.LogError("Could not construct array of " + typeOfArrayElement.ToString());
                return;
            }
        }
        setter(ultimateArrayObject);
    }

    /**
     * Gets the string value for the key and parse as a CSV, comma separated. This value should produce an array.
     *
     */

    public static void ApplySetterForListValue(Action<object> setter, Type typeToSet, IValueProvider valueProvider,
        string key, Func<object> fieldOrPropertyGetter)
    {
        const BindingFlags FLAGS_PUBLIC_STATIC = BindingFlags.Public | BindingFlags.Static;
        
        // Works like the array case, but for List<T>. A null or empty string leaves the member
        // untouched. Int, float and bool elements are parsed from the comma-separated parts into a
        // new list, and other element types need a public static ListFromString that takes the
        // whole string. The member is replaced by a new list; the existing list is not edited.
        Type typeOfListElement = typeToSet.GetGenericArguments()[0];

        string stringValueFromServer = valueProvider.GetStringProperty(key, null);
        if (String.IsNullOrEmpty(stringValueFromServer))
        {
            return; // nothing updated in remote configuration
        }
        string[] stringValueArrayFromServer = stringValueFromServer.Split(',');

        object ultimateObject = null;

        if (typeOfListElement == typeof (string))
        {
            throw new Exception("String lists are not implemented in SSTReflectionUtil");
        }
        //handle primitive types
        else if (typeOfListElement == typeof (int))
        {
            List<int> ultimateList = new List<int>(stringValueArrayFromServer.Length);
            for (int i = 0; i < stringValueArrayFromServer.Length; i++)
            {
                ultimateList.Add(int.Parse(stringValueArrayFromServer[i].Trim()));
            }
            ultimateObject = ultimateList;
        }
        //handle primitive types
        else if (typeOfListElement == typeof (float))
        {
            List<float> ultimateList = new List<float>(stringValueArrayFromServer.Length);

            for (int i = 0; i < stringValueArrayFromServer.Length; i++)
            {
                ultimateList.Add(float.Parse(stringValueArrayFromServer[i].Trim(), System.Globalization.CultureInfo.InvariantCulture));
            }
            ultimateObject = ultimateList;
        }
        else if (typeOfListElement == typeof (bool))
        {
            List<bool> ultimateList = new List<bool>(stringValueArrayFromServer.Length);

            for (int i = 0; i < stringValueArrayFromServer.Length; i++)
            {
                ultimateList.Add(bool.Parse(stringValueArrayFromServer[i].Trim()));
            }
            ultimateObject = ultimateList;
        }
        //handle our custom types
        else if (typeToSet.GetGenericArguments()[0].GetMethod("ListFromString", FLAGS_PUBLIC_STATIC) != null)
        {
            ultimateObject = typeOfListElement.GetMethod("ListFromString", FLAGS_PUBLIC_STATIC)
                .Invoke(null, new object[] {valueProvider.GetStringProperty(key, null)});
        }
        else
        {
            Debug.LogError("Could not construct list of " + typeOfListElement.ToString());
            return;
        }

        setter(ultimateObject);
    }

    /// <summary>
    /// Returns a new array without the first element. A one-element input gives an empty array, and
    /// an empty input throws because the new length would be negative.
    /// </summary>
    static string[] TrimFirst(string[] original)
    {
        string[] trimmed = new string[original.Length - 1];
        // we take from 1 since we are removing the first element
        Array.Copy(original, 1, trimmed, 0, (original.Length - 1));
        return trimmed;
    }

    /// <summary>
    /// Runs revert actions newest first, so a member changed several times ends at its oldest
    /// recorded value. A field at 1 set to 2 and then to 3 records reverts to 1 and then to 2;
    /// running them backwards writes 2, then 1.
    /// </summary>
    public static void RevertAllChanges()
    {
        for (int i = revertCalls.Count - 1; i >= 0; --i)
        {
            Action revertCall = revertCalls[i];
            revertCall();
        }
        revertCalls.Clear();
    }
}
