using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Descripcion: Coge los items de craft
/// Obs.: Si el personaje es un robot, cambia su imagen a robot
/// Solo vuelve a comprobar la imagen si la escena es ulumina1 o 2
/// </summary>

namespace Shop
{
    /// <summary>
    /// Swaps in the robot sprite when the player named "Main Player" is a robot, checked only in
    /// the two crafting scenes.
    /// </summary>
    public class CraftItem : MonoBehaviour
    {
        public string type;
        public Image img;
        public Sprite sprite;

        void Start()
        {
            // Outside the Ulumina scenes the type stays boy, so the robot sprite is never applied
            // there.
            Character.Type t = Character.Type.boy; //por defecto
            //comprobadores que el player solo es comprobado en las escenas con crafteo
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Ulumina 1" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Ulumina 2")
            {
                Character[] characters = FindObjectsOfType<Character>();
                for(int i = 0; i < characters.Length; i++)
                {
                    if (characters[i].gameObject.name == "Main Player")
                    {
                        // Only the first object named "Main Player" is used.
                        if (characters[i].Ptype == t) break;
                        t = characters[i].Ptype;
                        break;
                    }
                }
            }

            if (t == Character.Type.robot && img != null && sprite != null) img.sprite = sprite;
        }
    }
}
