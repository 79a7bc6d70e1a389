/*
 * Describes a menu sub-view for the view stack: type MENU, no init data, a MENU back transition
 * and a NONE forward transition, with neither transition override enabled.
 */
using UnityEngine;

public class MenuViewStackData : SubViewStackData
{
    public MenuViewStackData(
                    string                              bundleName,
                    string                              prefabPath    
                    ) : base(   SubViewStackData.Type.MENU,
                                bundleName,
                                prefabPath,
                                false,
                                ViewTransition.Type.MENU,
                                false,
                                ViewTransition.Type.NONE,
                                false)
    {
    }
};
