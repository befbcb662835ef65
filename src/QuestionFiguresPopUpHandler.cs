/*
 * Marks this object's question, keyed by its GameObjectIndexer id, as false in the unanswered map,
 * adding the entry if absent, then deactivates the object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class QuestionFiguresPopUpHandler : PopupHandler
{
	public void SaveQuestionStateFigures()
    {
		string id = GetComponent<GameObjectIndexer>().id;
		if (GameData.Current._UnansweredQuestions.ContainsKey(id))
        {
			GameData.Current._UnansweredQuestions[id] = false;
        }
		else
        {
			GameData.Current._UnansweredQuestions.Add(id,false);
		}
		gameObject.SetActive(false);
    }
}
