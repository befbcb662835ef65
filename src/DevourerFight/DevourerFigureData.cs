using System;
using UnityEngine;
using System.Linq;

namespace DevourerFight {
	/// <summary>
	/// The scriptable object that defines the relation between figure and its sprite
	/// </summary>
	[CreateAssetMenu(fileName = "Devourer Figures", menuName = "Scriptable Objects/Devourer Figures")]
	public class DevourerFigureData : ScriptableObject {
		/// <summary>
		/// Array containing the pairs in the file
		/// </summary>
		public FigureSpritePair[] data;

		/// <summary>
		/// Method that sets a sprite with respect the the figur passed
		/// </summary>
		/// <param name="f">figure to select the spite from</param>
		/// <param name="r">The renderer that we're setting the sprite in</param>
		public void SetFigure(Figures f, SpriteRenderer r) {
			// If no pair exists for the figure, FirstOrDefault returns null and reading .sprite
			// throws.
			Sprite sprite = data.FirstOrDefault(d => d.figure == f).sprite;

			// Every figure not listed here, including left, keeps the sprite unrotated. Up, right
			// and down rotate it about z by 90, 180 and -90 degrees.
			switch (f) {
				case Figures.up:
					r.transform.localEulerAngles = new Vector3(0, 0, 90);
					break;
				case Figures.right:
					r.transform.localEulerAngles = new Vector3(0, 0, 180);
					break;
				case Figures.down:
					r.transform.localEulerAngles = new Vector3(0, 0, -90);
					break;
				default:
					r.transform.localEulerAngles = Vector3.zero;
					break;
			}
			r.sprite = sprite;
		}

		/// <summary>
		/// Method that checks the value of the sprite rendered compared to the figure passed in the parameters
		/// </summary>
		/// <param name="f">Figure to check against</param>
		/// <param name="r">Renderer that contains the sprite to be checked</param>
		/// <returns>Return true if the sprite is the same as the one in the sprite file for the given figure</returns>
		public bool CheckFigure(Figures f, SpriteRenderer r) {
			// As in SetFigure, a figure with no matching pair throws here.
			var figure = data.FirstOrDefault(d => d.figure == f).sprite;
			var figureCheck = r.sprite == figure;

			var checkRot = false;

			// The rotation is compared through the z Euler angle against the target angle,
			// using a tolerance of 0.05 degrees. Both the sprite and this check must pass.
			switch (f) {
				case Figures.up:
					checkRot = Mathf.Abs(Mathf.DeltaAngle(r.transform.localEulerAngles.z, 90)) <= 0.05f;
					break;
				case Figures.down:
					checkRot = Mathf.Abs(Mathf.DeltaAngle(r.transform.localEulerAngles.z, -90)) <= 0.05f;
					break;
				case Figures.right:
					checkRot = Mathf.Abs(Mathf.DeltaAngle(r.transform.localEulerAngles.z, 180)) <= 0.05f;
					break;
				default:
					checkRot = Mathf.Abs(Mathf.DeltaAngle(r.transform.localEulerAngles.z, 0)) <= 0.05f;
					break;
			}
			return figureCheck && checkRot;
		}
	}

	/// <summary>
	/// Representation of a pair of Figure and Sprite to use only in Unity
	/// </summary>
	[Serializable]
	public class FigureSpritePair {
		/// <summary>
		/// Id of the figur
		/// </summary>
		public Figures figure;
		/// <summary>
		/// Sprite of the figure
		/// </summary>
		public Sprite sprite;
	}
}
