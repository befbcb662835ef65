// The start: does the engine's part for the first scene ("0 Log In") against the REST server stand-in.
// Usage: dotnet run --project example -- <e-mail> <password>
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string email = args.Length > 0 ? args[0] : "player@example.com";
            string password = args.Length > 1 ? args[1] : "secret123";
            using var server = new GameServer.Server();
            server.Start();
            LoginScene.Prepare(server.BaseUrl);
            var scene = LoginScene.Build();
            StandIn.Run(0.5f);

            scene.Email.text = email;
            scene.Password.text = password;
            scene.LogInButton.StandInClick();
            // The wait ends when the blocker that LogIn was given is hidden again, or after 10
            // seconds.
            StandIn.RunUntil(() => !scene.Blocker.activeSelf, 10f);
            StandIn.Run(0.5f);

            // Play is pressed only while the play panel shows; otherwise the printed scene is
            // still the log-in scene.
            if (scene.PanelPlay.gameObject.activeSelf)
            {
                scene.PlayButton.StandInClick();
                StandIn.RunUntil(() => SceneManager.GetActiveScene().name != "0 Log In" && !Loading.isPlaying, 15f);
                StandIn.Run(2f);
            }

            Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name);
            // Returns 0 either way; the printed scene name shows the outcome.
            return 0;
        }
    }
}
