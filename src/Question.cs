/*
 * Plain records: a question with its option and value strings, and an answer.
 */
using System;

[Serializable]
public class Question
{
    public int id;
    public string question;
    public string[] answerOptions;
    public string[] answerValues;
}

public class Answer
{
    public string id;
    public int[] answers;
}
