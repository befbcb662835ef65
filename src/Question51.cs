/*
 * Loads the player's gender from the server and picks one of two fixed childhood statements as
 * this object's question text. Start sends the GET only in web save mode; otherwise question stays
 * empty. SaveQuestionState51 then records the question as answered in GameData and hides the
 * object.
 */
using UnityEngine;
using Attributes;

public class Question51 : MonoBehaviour
{
    public static Question51 instance;
    [Title("Information")]
    public string gender;
    public string question;
    private void Awake()
    {
        instance = this;
        question = "";
    }
    private void Start()
    {
        if (Resources.Load<Configuration>("Configuration").Psave ==  Configuration.Save.web)
        {
            // Create request headers
            System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection();
            headers.Add("access-token:" + LogConfiguration.instance.Ptoken);
            // Make request to server
            Rest._Instance.GET("gender", (obj) =>
            {
                Debug.Log("Check Gender: 200 > " + (string)obj);
                var response = Rest.ToDicitionary((string)obj);
                // A body of "{}" leaves gender unset and question empty.
                if (response["body"] != "{}")
                {
                    gender = response["body"];
                    // Only an exact "hombre" picks the first statement; every other non-empty body
                    // gets the second.
                    if (response["body"] == "hombre")
                    {
                        question = "Cuando era niño, disfrutaba quedarme en la casa ayudando a mi familia. Era afectuoso y de buenos modales. También me gustaba el teatro la actuación y bailar";
                    }
                    else // mujer
                    {
                        question = "Cuando era niña me gustaba jugar con los niños deportes en la calle. Trepaba árboles, brincaba, era muy traviesa y arriesgada";
                    }
                }
            }, (obj) =>
            {
                // On failure
                Debug.Log("Check Questions Error: " + (string)obj);
                ErrorReceiver.ViewError((string)obj);
            }, headers, 5);
        }
    }

    public void SaveQuestionState51()
    {
        // The id comes from the GameObjectIndexer on this same object, so that component has to be
        // present for the lookup to succeed.
        string id = GetComponent<GameObjectIndexer>().id;
        // Sets an existing entry or adds a new one, so calling this twice leaves the entry false
        // instead of throwing on a duplicate key.
        if (GameData.Current._UnansweredQuestions.ContainsKey(id))
            GameData.Current._UnansweredQuestions[id] = false;
        else
            GameData.Current._UnansweredQuestions.Add(id, false);
        this.gameObject.SetActive(false);
    }
}
