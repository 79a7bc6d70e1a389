/*
 * Turns a custom-UI config object into controller components on this GameObject. SetupController
 * stores the bundle name and default path, then dispatches on the runtime type name. A known leaf
 * type such as CustomUIPosition or CustomUISprite gets its matching controller added and
 * configured. Any other type is treated as a composite whose public fields are each dispatched one
 * level down, with CustomUIColor fields handled first. Every call adds fresh components, so
 * setting up the same object twice stacks a second set of controllers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class CustomUIObjectController : MonoBehaviour
{
    /// <summary>
    /// SetupSubController passes both values to every controller it creates, so they must be set
    /// before it runs. Of the controllers here, the position, rotation, scale, sprite and text ones
    /// ignore the path; only the GameObject controller loads from it.
    /// </summary>
    protected string bundleName;
    protected string defaultPath = string.Empty;

    public void SetupController(CustomUIBase obj, string bundleName = "main", string defaultPath = "")
    {
        this.bundleName = bundleName;
        this.defaultPath = defaultPath;

        // The runtime type name, not the declared parameter type, selects the branch. A
        // CustomUIColor passed directly therefore goes straight to its controller rather than
        // being expanded.
        string typeName = obj.GetType().Name;

        SetupSubController(typeName, obj, true);
    }
    
    /// <summary>
    /// Matching is on the bare type name, so a subclass of a leaf type falls to the default branch
    /// instead of being routed by inheritance. A null fieldValue is handed on as null, and the
    /// position, rotation and scale controllers dereference it.
    /// </summary>
    protected void SetupSubController(string typeName, object fieldValue, bool firstLevel = false)
    {
        switch (typeName)
        {
            case "CustomUI":
                CustomUIController customUi = this.gameObject.AddComponent<CustomUIController>();                
                CustomUI customUIValue = fieldValue as CustomUI;
                customUi.SetupController(customUIValue, bundleName: bundleName, defaultResourcePath: defaultPath);
                break;
            case "CustomUIColor":
                CustomUIColorController colorController = this.gameObject.AddComponent<CustomUIColorController>();
                CustomUIColor colorValue = fieldValue as CustomUIColor;
                colorController.SetupController(colorValue, bundleName: bundleName, defaultResourcePath: defaultPath);
                break;
            // The GameObject controller logs an error when its config has no prefab and
            // defaultPath is empty, which is the default here.
            case "CustomUIGameObject":
                CustomUIGameObjectController goController = this.gameObject.AddComponent<CustomUIGameObjectController>();
                CustomUIGameObject goValue = fieldValue as CustomUIGameObject;
                goController.SetupController(goValue, bundleName: bundleName, defaultResourcePath: defaultPath);
                break;
            case "CustomUISprite":
                CustomUISpriteController spriteController = this.gameObject.AddComponent<CustomUISpriteController>();
                CustomUISprite spriteValue = fieldValue as CustomUISprite;
                spriteController.SetupController(spriteValue, bundleName: bundleName, defaultResourcePath: defaultPath);
                break;
            case "CustomUIText":
                CustomUITextController textController = this.gameObject.AddComponent<CustomUITextController>();
                CustomUIText textValue = fieldValue as CustomUIText;
                textController.SetupController(textValue, bundleName: bundleName, defaultResourcePath: defaultPath);
                break;
            case "CustomUIPosition":
                CustomUIPositionController posController = this.gameObject.AddComponent<CustomUIPositionController>();
                CustomUIPosition posValue = fieldValue as CustomUIPosition;
                posController.SetupController(posValue, bundleName: bundleName, defaultResourcePath: defaultPath);
                break;
            case "CustomUIScale":
                CustomUIScaleController scaleController = this.gameObject.AddComponent<CustomUIScaleController>();
                CustomUIScale scaleValue = fieldValue as CustomUIScale;
                scaleController.SetupController(scaleValue, bundleName: bundleName, defaultResourcePath: defaultPath);
                break;
            case "CustomUIRotation":
                CustomUIRotationController rotController = this.gameObject.AddComponent<CustomUIRotationController>();
                CustomUIRotation rotValue = fieldValue as CustomUIRotation;
                rotController.SetupController(rotValue, bundleName: bundleName, defaultResourcePath: defaultPath);
                break;
            // Composites are expanded only at the first level. A composite found inside a
            // composite arrives with firstLevel false and is skipped, so nesting goes one level
            // deep.
            default:
                if (firstLevel)
                {
                    System.Type valueType = fieldValue.GetType();
                    FieldInfo[] subFields = valueType.GetFields();

                    List<FieldInfo> orderedFields = new List<FieldInfo>(subFields);
                    // Moves CustomUIColor fields ahead of all others. List.Sort is not stable, so
                    // the relative order of the remaining fields is not fixed. Example: for
                    // DefaultSprite, CustomColor is set up first, then Visibility, SpriteOverride,
                    // Position, Rotation and Scale in some order.
                    orderedFields.Sort( (FieldInfo lhs, FieldInfo rhs) => 
                        { 
                            if (lhs.FieldType.Name ==  "CustomUIColor" )
                                return -1;
                            else if (rhs.FieldType.Name == "CustomUIColor")
                                return 1;
                            else
                                return 0;
                        });

                    foreach (FieldInfo subField in orderedFields)
                    { 
                        string subFieldTypeName = subField.FieldType.Name;
                        // Reads this instance's value of the field. For a composite without
                        // constructors, such as DefaultGameObject, it can be null unless
                        // serialization filled it.
                        object subFieldValue = subField.GetValue(fieldValue);

                        SetupSubController(subFieldTypeName, subFieldValue, false);
                    }
                }
                break;
        }
    }
}
