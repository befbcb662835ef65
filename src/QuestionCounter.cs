/*
 * Counts answered questions out of 52, showing the count as "n/52" text and as a _Questions
 * material float. Awake seeds the count from the server's saved answers, but only in web save mode
 * and in the Tutorial scene (index above zero) or either Ulumina scene. Add raises the count by
 * one, and reaching 52 opens the final panel.
 */
using System.Net;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using City;
using System;
using UnityEngine.UI;

public class QuestionCounter : MonoBehaviour
{
    /// <summary>
    /// Set in each Awake, so the most recently awakened counter is the one other code reaches.
    /// </summary>
    public static QuestionCounter instance;   
    private bool notTwice = false;
    
    [SerializeField]
    public TextMeshProUGUI countTxt;

    [SerializeField]
    public Image imag;

    private void Awake()
    {
        instance = this;

        print(gameObject.name);
        if (UnityEngine.Resources.Load<Configuration>("Configuration").Psave != Configuration.Save.web) { return; }
        if (SceneManager.GetActiveScene().name == "Tutorial" && GameData.Current._TutorialIndex <= 0) { return; }
        if (!(SceneManager.GetActiveScene().name == "Tutorial" || SceneManager.GetActiveScene().name == "Ulumina 1" || SceneManager.GetActiveScene().name == "Ulumina 2"))
        {
            return;
        }
        // count
        WebHeaderCollection headers = new WebHeaderCollection();
        headers.Add("access-token:" + LogConfiguration.instance.Ptoken);

        Rest._Instance.GET("answers", (obj) =>
        {
            Dictionary<string, string> json = Rest.ToDicitionary((string)obj);
            // An empty body object means no answers, so the displayed count stays unchanged.
            if (json["body"] == "{}") { return; }
            List<string> responses = Rest.ToList(json["body"]);
            Debug.Log(String.Format("Check Questions: 200, {0}", responses.Count));
            countTxt.text = String.Format("{0}/52", responses.Count);
            imag.material.SetFloat("_Questions", responses.Count);
        }, (obj) =>
        {
            Debug.Log("Check Questions Error: " + (string)obj);
            ErrorReceiver.ViewError((string)obj);
        }, headers, 5, null, true);

    }

    public void Add()
    {
        // return if question count exceeds 52
        if (int.Parse(countTxt.text.Split('/')[0]) + 1 > 52) { return; }
        
        countTxt.text = String.Format("{0}/52", int.Parse(countTxt.text.Split('/')[0])+1);

        if (int.Parse(countTxt.text.Split('/')[0]) == 52)
        {
            FillBarUIModule.canShowVideo = false;
            FinalPanel._Instance.Open();
        }
        
        imag.material.SetFloat("_Questions", int.Parse(countTxt.text.Split('/')[0]));
    }

    public void AddSix()
    {
        // Sets six directly, without checking the 52 limit or opening the final panel.
        countTxt.text = countTxt.text = "6/52";
        imag.material.SetFloat("_Questions", 6);
    }
}
