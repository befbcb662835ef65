using System.Collections.Generic;
using Conduction;
using Example;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs J1–J3: the taxi runners and UrbanKeeper.
    /// </summary>
    public class RunnerTests : GameTest
    {
        static GameObject Trigger<T>(string name) where T : TagColliderTriggerer
        {
            var go = new GameObject(name, typeof(BoxCollider));
            go.SetActive(false);
            LoginScene.Set(go.AddComponent<T>(), "triggererTag", "Player");
            new GameObject("Model", typeof(MeshRenderer)).transform.SetParent(go.transform, false);
            go.SetActive(true);
            return go;
        }

        static void Press(KeyCode key)
        {
            StandIn.SetKey(key, true);
            StandIn.Frame();
            StandIn.SetKey(key, false);
            StandIn.Frame();
        }

        [Fact]
        public void TaxiStartsOnFirstLaneInputCountsDistanceAndEndsOnTheSecondHit()
        {
            Server.FindAccount("player@example.com").Personalization = "{\"name\":\"Player#1001\",\"sex\":0}";
            SignIn();
            LogConfiguration.instance.Ppersonalization = JsonUtility.FromJson<Personalization.Personalization>(Server.FindAccount("player@example.com").Personalization);
            bool loaded = false;
            GameData.Load(() => loaded = true);
            Assert.True(Until(() => loaded));
            UnityEngine.SceneManagement.SceneManager.LoadScene("Conduction");
            StandIn.Frame();

            var (f, ui) = MinigameTests.BuildFrame<TaxiDriverUIManager>(MiniGameType.Conduction);
            LoginScene.Set(ui, "money", MinigameTests.Counter("money", f.Money));
            ui.distance = MinigameTests.Counter("distance", f.Tally);
            f.Root.SetActive(true);

            var tile = new GameObject("Tile");
            tile.SetActive(false);
            var tileTrigger = new GameObject("Tile Trigger", typeof(BoxCollider));
            tileTrigger.transform.SetParent(tile.transform, false);
            tileTrigger.AddComponent<TileBehaviour>();
            var world = new GameObject("World", typeof(WorldManager));
            world.SetActive(false);
            var spawner = world.AddComponent<TileSpawner>();
            spawner.prefabs = new List<SpawnerAssetInfo> { new SpawnerAssetInfo("Tile", tile, 1) };
            LoginScene.Set(spawner, "initializeOnAwake", true);
            world.SetActive(true);

            var taxiObject = new GameObject("Taxi", typeof(BoxCollider), typeof(Cinemachine.CinemachineImpulseSource)) { tag = "Player" };
            taxiObject.SetActive(false);
            new GameObject("Body", typeof(MeshRenderer)).transform.SetParent(taxiObject.transform, false);
            var camera = new GameObject("VCam", typeof(Cinemachine.CinemachineVirtualCamera));
            new GameObject("Body", typeof(Cinemachine.CinemachineTransposer)).transform.SetParent(camera.transform, false);
            LoginScene.Set(taxiObject.AddComponent<FOVController>(), "virtualCam", camera.GetComponent<Cinemachine.CinemachineVirtualCamera>());
            var effects = taxiObject.AddComponent<TaxiEffects>();
            LoginScene.Set(effects, "coinEffectPivot", taxiObject.transform);
            LoginScene.Set(effects, "escapeSmoke", new[] { new GameObject("Smoke", typeof(ParticleSystem)).GetComponent<ParticleSystem>() });
            LoginScene.Set(effects, "crash", new GameObject("Crash", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            LoginScene.Set(effects, "damaged", new GameObject("Damaged", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            var movement = taxiObject.AddComponent<TaxiMovement>();
            LoginScene.Set(movement, "accelerationCurve", AnimationCurve.EaseInOut(0, 1, 1, 1));
            LoginScene.Set(movement, "accelerationMagnitude", 1f);
            LoginScene.Set(movement, "accelerationDuration", 10f);
            LoginScene.Set(movement, "curveCar", AnimationCurve.EaseInOut(0, 0, 1, 1));
            var taxi = taxiObject.AddComponent<TaxiManager>();
            taxiObject.SetActive(true);

            var game = new GameObject("Game Manager");
            game.SetActive(false);
            game.AddComponent<TaxiDriverPauseHandler>();
            game.AddComponent<TaxiDriverGameManager>();
            game.SetActive(true);
            StandIn.Frame();
            Assert.True(movement.PisStopped);

            Press(KeyCode.RightArrow);
            Assert.True(ui._FirstMoveMade);
            Assert.False(movement.PisStopped);
            StandIn.Run(0.6f);
            Press(KeyCode.RightArrow);
            StandIn.Run(0.5f);
            Assert.Equal(2.25f, taxiObject.transform.localPosition.x, 2);
            Press(KeyCode.RightArrow);
            StandIn.Run(0.5f);
            Assert.Equal(2.25f, taxiObject.transform.localPosition.x, 2);

            Assert.True(Until(() => ui.distance._CountTotal >= 2));
            float before = movement.PtraveledDistance;
            StandIn.Run(1f);
            float plain = movement.PtraveledDistance - before;
            StandIn.Send(Trigger<SpeedPowerUp>("Boost"), "OnTriggerEnter", taxiObject.GetComponent<Collider>());
            before = movement.PtraveledDistance;
            StandIn.Run(1f);
            Assert.True(movement.PtraveledDistance - before > 3f * plain);

            float speed = movement.Pspeed;
            var oil = Trigger<Oil>("Oil");
            oil.transform.GetChild(0).gameObject.AddComponent<Animator>();
            oil.transform.GetChild(0).gameObject.AddComponent<AudioSource>();
            LoginScene.Set(oil.GetComponent<Oil>(), "animator", oil.GetComponentInChildren<Animator>());
            LoginScene.Set(oil.GetComponent<Oil>(), "audio", oil.GetComponentInChildren<AudioSource>());
            StandIn.Send(oil, "OnTriggerEnter", taxiObject.GetComponent<Collider>());
            Assert.True(movement.Pspeed < speed / 2f);

            StandIn.Send(Trigger<Coin>("Coin"), "OnTriggerEnter", taxiObject.GetComponent<Collider>());
            Assert.Equal("1 ", f.Money.text);
            Assert.Equal(1, Money.Pinstance.Pmoney);

            var life = taxiObject.GetComponent<TaxiLife>();
            StandIn.Send(Trigger<Conduction.Obstacle>("Obstacle"), "OnTriggerEnter", taxiObject.GetComponent<Collider>());
            Assert.True(movement.PisStopped);
            Assert.Equal(1, life.PhitsToDie);
            Assert.True(Until(() => !movement.PisStopped, 8f));

            int best = ui.distance._CountTotal;
            StandIn.Send(Trigger<Conduction.Obstacle>("Obstacle 2"), "OnTriggerEnter", taxiObject.GetComponent<Collider>());
            Assert.Equal(0, life.PhitsToDie);
            Assert.True(f.End.gameObject.activeSelf);
            Assert.Equal(best, GameData.Current._MaxConductionKilometers);
            Assert.True(Until(() => Server.FindAccount("player@example.com").Scores.GetValueOrDefault("Conduction") == best));
        }
    }
}
