/*
 * Loads the player's saved answers to seven questions from the server and turns each one into a
 * text label. In web save mode Start calls ChargeQuestions, which GETs "answers", splits the body
 * into answer objects and, for ids 14 to 20, picks the option whose value is 4. The label goes
 * into answerOptions at position id minus 14, and the static twentyOneAnswersIds maps that label
 * back to its question id. Other components reach both through the static instance set in Awake.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using Attributes;

public class Question21 : MonoBehaviour
{
    /// <summary>
    /// Points at whichever Question21 ran Awake last.
    /// </summary>
    public static Question21 instance;
    [Title("Information")]
    public string[] answerOptions;

    /// <summary>
    /// Static, so every instance shares it; Awake replaces it with an empty dictionary and
    /// ChargeQuestions clears it before refilling. Keys are labels and values are question id
    /// strings, e.g. "Audaz" maps to "15".
    /// </summary>
    [Title("Information")]
    public static Dictionary<string, string> twentyOneAnswersIds;

    // Instance preparation
    private void Awake()
    {
        instance = this;
        // Seven slots, one per question id 14 to 20; a slot stays null until an answer for that id
        // with a value of 4 is loaded.
        answerOptions = new string[7];
        twentyOneAnswersIds = new Dictionary<string, string>();
    }

    private void Start()
    {
        // Awake has already created the array and dictionary by the time this request is sent, so
        // the callback can write into them.
        ChargeQuestions();
    }

    //*************************************
    //**** INTEGRACIÓN CON EL SERVIDOR ****
    //*************************************
    #region BACK
    public void ChargeQuestions()
    {
        // Only the web save mode talks to the server; in any other mode nothing is loaded and
        // answerOptions keeps its null slots.
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            // Create request headers
            System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection();
            // The header is passed as a single "name:value" string, which WebHeaderCollection.Add
            // splits at the colon.
            headers.Add("access-token:" + LogConfiguration.instance.Ptoken);

            // Make request to server
            Rest._Instance.GET("answers", (obj) =>
            {
                Debug.Log((string)obj);
                // The raw response is read as a dictionary whose "body" entry holds the answer
                // list as text.
                Dictionary<string, string> response = Rest.ToDicitionary((string)obj);
                // A body of "{}" means there are no saved answers, and then the array and the
                // dictionary are left as they were.
                if (response["body"] != "{}")
                {
                    // Only the dictionary is cleared; answerOptions keeps labels from an earlier
                    // call for any question missing from this response.
                    twentyOneAnswersIds.Clear();
                    List<string> questions21Ids = Rest.ToList(response["body"]);
                    // Counts down the seven expected question ids so the loop can stop once all of
                    // them have been handled.
                    int index = 7;

                    // Load the answers
                    for (int i = 0; i < questions21Ids.Count; i++)
                    {
                        // Each list item is a JSON object with an id string and an answers array
                        // of numbers.
                        Answer a = JsonConvert.DeserializeObject<Answer>(questions21Ids[i]);
                        // Ids outside 14 to 20 match no case, leave index unchanged and are
                        // skipped.
                        switch (a.id)
                        {
                            // Each question case follows the same steps: the first position j
                            // whose value is 4 picks one of four labels, which goes into that
                            // question's array slot and into the dictionary. Example: id "14" with
                            // answers [2, 4, 1, 3] finds j = 1, so answerOptions[0] becomes
                            // "Visionaria" and twentyOneAnswersIds["Visionaria"] becomes "14".
                            case "14": // Pregunta 1 > Lo que más te gusta hacer
                                for (int j = 0; j < a.answers.Length; j++)
                                {
                                    // The scan runs left to right and stops at the first 4, so
                                    // later 4s in the same array are ignored.
                                    if (a.answers[j] == 4)
                                    {
                                        // Only positions 0 to 3 have labels; a 4 at j = 4 or
                                        // beyond writes nothing but still ends the scan.
                                        switch (j)
                                        {
                                            case 0:
                                                answerOptions[0] = "Confrontadora";
                                                // Dictionary.Add throws ArgumentException if the key
                                                // already exists, so each label may appear only once
                                                // per response.
                                                twentyOneAnswersIds.Add("Confrontadora", "14");
                                                break;
                                            case 1:
                                                answerOptions[0] = "Visionaria";
                                                twentyOneAnswersIds.Add("Visionaria", "14");
                                                break;
                                            case 2:
                                                answerOptions[0] = "Afectiva";
                                                twentyOneAnswersIds.Add("Afectiva", "14");
                                                break;
                                            case 3:
                                                answerOptions[0] = "Perfeccionista";
                                                twentyOneAnswersIds.Add("Perfeccionista", "14");
                                                break;
                                        }
                                        // This break leaves the scan of the answer array; the
                                        // break inside the switch only left the switch.
                                        break;
                                    }
                                }

                                // Decrements whether or not a 4 was found, so an answer with no
                                // option marked 4 still counts as handled.
                                index--;
                                break;
                            // Id 15 fills slot 1; j = 0 to 3 maps to Creativa, Audaz, Ordenada and
                            // Sentimental. For example, answers [4, 1, 2, 3] give "Creativa".
                            case "15": // Pregunta 2 > Tu estilo
                                for (int j = 0; j < a.answers.Length; j++)
                                {
                                    if (a.answers[j] == 4)
                                    {
                                        switch (j)
                                        {
                                            case 0:
                                                answerOptions[1] = "Creativa";
                                                twentyOneAnswersIds.Add("Creativa", "15");
                                                break;
                                            case 1:
                                                answerOptions[1] = "Audaz";
                                                twentyOneAnswersIds.Add("Audaz", "15");
                                                break;
                                            case 2:
                                                answerOptions[1] = "Ordenada";
                                                twentyOneAnswersIds.Add("Ordenada", "15");
                                                break;
                                            case 3:
                                                answerOptions[1] = "Sentimental";
                                                twentyOneAnswersIds.Add("Sentimental", "15");
                                                break;
                                        }
                                        break;
                                    }
                                }

                                index--;
                                break;
                            // Id 16 fills slot 2 with Cautelosa, Sociable, Soñadora or Concreta
                            // for j = 0 to 3. For example, answers [1, 3, 4, 2] give "Soñadora".
                            case "16": // Pregunta 3 > Eres
                                for (int j = 0; j < a.answers.Length; j++)
                                {
                                    if (a.answers[j] == 4)
                                    {
                                        switch (j)
                                        {
                                            case 0:
                                                answerOptions[2] = "Cautelosa";
                                                twentyOneAnswersIds.Add("Cautelosa", "16");
                                                break;
                                            case 1:
                                                answerOptions[2] = "Sociable";
                                                twentyOneAnswersIds.Add("Sociable", "16");
                                                break;
                                            case 2:
                                                answerOptions[2] = "Soñadora";
                                                twentyOneAnswersIds.Add("Soñadora", "16");
                                                break;
                                            case 3:
                                                answerOptions[2] = "Concreta";
                                                twentyOneAnswersIds.Add("Concreta", "16");
                                                break;
                                        }
                                        break;
                                    }
                                }

                                index--;
                                break;
                            // Id 17 fills slot 3 with Conciliadora, Cuidadosa, Analítica or
                            // Arriesgada. For example, answers [3, 2, 1, 4] give "Arriesgada".
                            case "17": // Pregunta 4 > Como actúas
                                for (int j = 0; j < a.answers.Length; j++)
                                {
                                    if (a.answers[j] == 4)
                                    {
                                        switch (j)
                                        {
                                            case 0:
                                                answerOptions[3] = "Conciliadora";
                                                twentyOneAnswersIds.Add("Conciliadora", "17");
                                                break;
                                            case 1:
                                                answerOptions[3] = "Cuidadosa";
                                                twentyOneAnswersIds.Add("Cuidadosa", "17");
                                                break;
                                            case 2:
                                                answerOptions[3] = "Analítica";
                                                twentyOneAnswersIds.Add("Analítica", "17");
                                                break;
                                            case 3:
                                                answerOptions[3] = "Arriesgada";
                                                twentyOneAnswersIds.Add("Arriesgada", "17");
                                                break;
                                        }
                                        break;
                                    }
                                }

                                index--;
                                break;
                            // Id 18 fills slot 4 with Innovadora, Tradicional, Lógica or
                            // Emocional. For example, answers [1, 4, 2, 3] give "Tradicional".
                            case "18": // Pregunta 5 > Lo que te gusta más
                                for (int j = 0; j < a.answers.Length; j++)
                                {
                                    if (a.answers[j] == 4)
                                    {
                                        switch (j)
                                        {
                                            case 0:
                                                answerOptions[4] = "Innovadora";
                                                twentyOneAnswersIds.Add("Innovadora", "18");
                                                break;
                                            case 1:
                                                answerOptions[4] = "Tradicional";
                                                twentyOneAnswersIds.Add("Tradicional", "18");
                                                break;
                                            case 2:
                                                answerOptions[4] = "Lógica";
                                                twentyOneAnswersIds.Add("Lógica", "18");
                                                break;
                                            case 3:
                                                answerOptions[4] = "Emocional";
                                                twentyOneAnswersIds.Add("Emocional", "18");
                                                break;
                                        }
                                        break;
                                    }
                                }

                                index--;
                                break;
                            // Id 19 fills slot 5 with Organizada, Competitiva, Sensible or
                            // Recursiva, using the same first-4 rule.
                            case "19": // Pregunta 6 > Te consideras
                                for (int j = 0; j < a.answers.Length; j++)
                                {
                                    if (a.answers[j] == 4)
                                    {
                                        switch (j)
                                        {
                                            case 0:
                                                answerOptions[5] = "Organizada";
                                                twentyOneAnswersIds.Add("Organizada", "19");
                                                break;
                                            case 1:
                                                answerOptions[5] = "Competitiva";
                                                twentyOneAnswersIds.Add("Competitiva", "19");
                                                break;
                                            case 2:
                                                answerOptions[5] = "Sensible";
                                                twentyOneAnswersIds.Add("Sensible", "19");
                                                break;
                                            case 3:
                                                answerOptions[5] = "Recursiva";
                                                twentyOneAnswersIds.Add("Recursiva", "19");
                                                break;
                                        }
                                        break;
                                    }
                                }

                                index--;
                                break;
                            // Id 20 fills slot 6, the last index of the seven-element array, with
                            // Racional, Minucioso, Imaginativa or Espiritual.
                            case "20": // Pregunta 7 > Eres
                                for (int j = 0; j < a.answers.Length; j++)
                                {
                                    if (a.answers[j] == 4)
                                    {
                                        switch (j)
                                        {
                                            case 0:
                                                answerOptions[6] = "Racional";
                                                twentyOneAnswersIds.Add("Racional", "20");
                                                break;
                                            case 1:
                                                answerOptions[6] = "Minucioso";
                                                twentyOneAnswersIds.Add("Minucioso", "20");
                                                break;
                                            case 2:
                                                answerOptions[6] = "Imaginativa";
                                                twentyOneAnswersIds.Add("Imaginativa", "20");
                                                break;
                                            case 3:
                                                answerOptions[6] = "Espiritual";
                                                twentyOneAnswersIds.Add("Espiritual", "20");
                                                break;
                                        }
                                        break;
                                    }
                                }

                                index--;
                                break;
                        }

                        // After seven recognised ids, such as 14 to 20 once each, index reaches 0
                        // and the loop ends even if more items follow. A repeated id also counts,
                        // so duplicates can end the loop before every question has been seen.
                        if (index == 0)
                        {
                            break;
                        }
                    }
                }
            }, (obj) =>
            {
                // On failure
                Debug.Log("Check Questions Error: " + (string)obj);
                // A failed request only reports the error; answerOptions and the dictionary are
                // not touched.
                ErrorReceiver.ViewError((string)obj);
            }, headers, 5);
        }
    }
    #endregion
}
