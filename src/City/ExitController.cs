/*
 * Keeps a static stack of Escape-key actions and, when Escape is pressed, invokes only the newest
 * one, provided neither a banner nor a question-reward popup is open. Screens push an action when
 * they open and remove it when they close, and a no-op entry blocks Escape. Static helpers also
 * open yes/no prompts for quitting the game or logging out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace City
{
    // SOLID: SINGLE RESPONSABILITY
    public class ExitController : MonoBehaviourSingleton<ExitController>
    {
        // Lista de acciones a tomar por anteceder al retorno
        private static List<Action> pauseActions = new List<Action>();

        public static void CloseGameWithNotSavedAlert()
        {
            YesNoPopUp._instance.Open("Vas a salirte del juego", "Todo tu progreso no guardado se perderá.", ExitGame, CloseExit);
        }
        public static void CloseGameWithSimpleAlert()
        {
            YesNoPopUp._instance.Open("Vas a salirte del juego", "¿Estás seguro?", ExitGame, CloseExit);
        }
        public static void OpenLogOut()
        {
            YesNoPopUp._instance.Open("Vas a cerrar sesión", "¿Estás seguro?", CallLogOut, null);
        }


        // Metodos de las acciones
        private static void ExitGame()
        {
            // Application.Quit has no effect in the editor.
            Application.Quit();
        }
        public static void CallLogOut()
        {
            LogOut.Disconnect();
        }
        public static void CloseExit()
        {
            isOpen = false;
            YesNoPopUp._instance.Close(0.2f);
        }


        // SYSTEM
        protected override bool Persistent { get { return true; } }
        private static bool isOpen = false;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && !Banner.IsOpen && !QuestionRewardPopup._IsOpen && pauseActions.Count > 0)
            {
                pauseActions[pauseActions.Count - 1]?.Invoke();
            }
        }

        public static void AddAction(Action action)
        {
            ExitController controller = MonoBehaviourSingleton<ExitController>.Instance;

            pauseActions.Add(action);
        }

        public static void RemoveAction(Action action)
        {
            // LastIndexOf relies on delegate equality, so a new delegate for the same method and
            // target matches. Only the newest matching entry is removed, and a missing one is
            // ignored.
            int index = pauseActions.LastIndexOf(action);
            if (index != -1) pauseActions.RemoveAt(index);
        }

        public static void AddNone()
        {
            AddAction(None);
        }
        public static void RemoveNone()
        {
            RemoveAction(None);
        }
        private static void None() {}
    }
}
