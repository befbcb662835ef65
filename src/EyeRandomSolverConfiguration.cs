/*
 * Asset holding a spritesheet and a list of named expression offsets. expressionsLUT exists only
 * after InitializeLUT builds it, and each call rebuilds it from the list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "new Expression Configuration", menuName = "Animations/Expression Configuration")]
public class EyeRandomSolverConfiguration : ScriptableObject
{
    public string name;
    public Texture spritesheet;
    public List<Expression> expressions;
    [HideInInspector] public Dictionary<string, (int x,int y)> expressionsLUT;

    /// <summary>
    /// This method creates an interactable dictionary from requested list
    /// of animations. Serialized class are not interactable
    /// </summary>
    public void InitializeLUT()
    {
        expressionsLUT = new Dictionary<string, (int x, int y)>();
        foreach (var item in expressions)
        {
            // When a name repeats, the first entry is kept and later ones are logged and skipped.
            if (!expressionsLUT.ContainsKey(item.name))
                expressionsLUT.Add(item.name, (item.x, item.y));
            else
                Debug.LogError("There are duplicate names in epression collection, second duplicate will be ignored");
        }
    }
}
