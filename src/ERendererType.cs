/*
 * Flags enum whose bits start at 2, so no member is 1; TwoDimension|Image equals 2+16=18.
 */
using System;

[Flags]
public enum ERendererType
{
    TwoDimension = 1 << 1,
    ThreeDimension = 1 << 2,
    RawImage = 1 << 3,
    Image = 1 << 4,
}
