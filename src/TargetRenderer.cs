/*
 * Serializable flags enum whose bits start at 2, so Mesh|Sprite is 2+16=18; zero matches no named
 * renderer.
 */
using System;

[Serializable, Flags]
public enum TargetRenderer{
        Mesh = 1 << 1 ,
        SkinnedMesh = 1 << 2,
        UIElement = 1 << 3,
        Sprite = 1 << 4
}
