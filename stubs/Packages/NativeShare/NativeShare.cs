// Stand-in for NativeShare (NativeShare plugin): builds a share request; Share records it instead of opening the share sheet.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A share request. Share() adds it to StandInShared, where the host reads the files, subject
/// and text of every share made.
/// </summary>
public class NativeShare
{
    /// <summary>Stand-in only: every request shared, in order.</summary>
    public static readonly List<NativeShare> StandInShared = new List<NativeShare>();

    static NativeShare()
    {
        StandIn.OnReset += StandInShared.Clear;
    }

    /// <summary>Stand-in only: the files added.</summary>
    public List<string> StandInFiles { get; } = new List<string>();

    /// <summary>Stand-in only: the text set.</summary>
    public string StandInText { get; private set; }

    public NativeShare AddFile(string filePath)
    {
        StandInFiles.Add(filePath);
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        return this;
    }

    public NativeShare SetText(string text)
    {
        StandInText = text;
        return this;
    }

    public void Share()
    {
        StandInShared.Add(this);
    }
}
