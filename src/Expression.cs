/*
 * A named x/y offset pair; InitializeLUT keys each entry by its name.
 */
using System;

[Serializable]
public class Expression
{
    public string name;
    public int x;
    public int y;
}
