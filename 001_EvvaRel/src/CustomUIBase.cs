/*
 * Base for serializable UI settings, with lookup of a sub-setting by type name.
 */
using System.Reflection;
using System;
using UnityEngine;

[Serializable]
public class CustomUIBase
{

    /// <summary>
    /// Returns this object when its own class name matches. Otherwise it returns the value of a
    /// public field whose type's short name matches, and the last match in GetFields order wins. It
    /// returns null when nothing matches.
    /// </summary>
    public virtual object GetValueFromFieldOfType (string typeName)
    {
        if (GetType().Name == typeName) {
            return this;
        }

        FieldInfo[] fields = GetType ().GetFields ();
        object returnValue = null;

        foreach (FieldInfo field in fields) {
            if (field.FieldType.Name == typeName) {
                returnValue = field.GetValue (this);
            }
        }

        return returnValue;
    }

}
