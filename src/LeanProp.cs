/**
 *  Enum for each of the options that can be animated using a property enum
 */
public enum LeanProp
{
    /**  Vector3 option to set the Position of the GameObject in world space */
    position,
    /**  Vector3 option to set the Position of the GameObject locally */
    localPosition,
    /**  float option to set the X position of the GameObject in world space  */
    x,
    /**  float option to set the Y position of the GameObject in world space  */
    y,
    /**  float option to set the Z position of the GameObject in world space  */
    z,
    /**  float option to set the X position of the GameObject locally  */
    localX,
    /**  float option to set the Y position of the GameObject locally  */
    localY,
    /**  float option to set the Z position of the GameObject locally  */
    localZ,
    /**  Vector3 option to set the Scale of the GameObject, in most cases to be used with a 3D mesh */
    scale,
    /**  Color option to set the Material color of the GameObject or its children GameObjects. Unlike the previous options, color does not restore an initial state.  */
    color
}
