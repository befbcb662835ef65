/*
 * Counts ready signals and calls output when the count set through _Readys equals maxReadys.
 */
using UnityEngine;
using System;

public class ViewWaiter
{
    int readys;
    public int _Readys
    {
        get => readys;
        set
        {
            readys = value;
            // Fires only on exact equality: with 3 expected, setting 3 fires and setting 4 does
            // not.
            if(readys == maxReadys)
            {
                output();
            }
        }
    }

    int maxReadys;
    Action output;

    public ViewWaiter(int maxReadys, Action output)
    {
        this.maxReadys = maxReadys;
        this.output = output;
    }
}
