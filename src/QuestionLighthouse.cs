/*
 * Plain data holding one lighthouse question text and its answer strings.
 */
using UnityEngine;
using Newtonsoft.Json;

public class QuestionLighthouse
{
    public string question;
    public string[] answers;
}
