/*
 * Replaces the default popup with a yes/no prompt; confirming saves the game, and declining does
 * nothing.
 */
using City;
using System;
using UnityEngine;

public class SaveGamePopUpHandler : PopupHandler
{
	public override void ShowPopUp()
	{
		YesNoPopUp._instance.Open("Guardar progreso", "¿Deseas guardar la partida?", () => {
			GameData.Save(() => Debug.Log("Guardado"), null, true);
		}, (Action)null);
	}
}
