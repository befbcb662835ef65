/*
 * Feeds the unanswered-question flags to MemoryParser, and returns null if reading them throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestionLoader : MemoryParser
{
    protected override Dictionary<string, bool> activationIformation
    {
        get 
        { 
            try { return GameData.Current._UnansweredQuestions; }
            catch { return null; }
        }
    }
}
