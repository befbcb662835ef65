using System.Collections.Generic;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs L1–L3: the overworld devourer, the figure-drawing fight and the lighthouse tutorial.
    /// </summary>
    public class DevourerTests : GameTest
    {
        /// <summary>Draws a stroke through the given screen points on the detector, a few frames per segment.</summary>
        private static Figures Stroke(CatFigures.FigureDetector detector, params Vector2[] path)
        {
            Figures result = Figures.none;
            detector.FigureDetected += figure => result = figure;
            var data = new PointerEventData(EventSystem.current);
            StandIn.SetMouse(path[0]);
            detector.OnPointerDown(data);
            for (int i = 1; i < path.Length; i++)
            {
                for (int step = 1; step <= 20; step++)
                {
                    StandIn.SetMouse(Vector2.Lerp(path[i - 1], path[i], step / 20f));
                    StandIn.Frame();
                }
            }
            detector.OnPointerUp(data);
            StandIn.Run(1f);
            return result;
        }

        [Fact]
        public void OverworldDevourerWaitsChasesACharacterThatComesBackAndReturnsPastItsRadius()
        {
            var player = new GameObject("Player", typeof(BoxCollider));
            player.transform.position = new Vector3(3f, 0f, 0f);
            var avatar = new GameObject("Avatar");
            avatar.SetActive(false);
            avatar.transform.SetParent(player.transform);
            var character = avatar.AddComponent<Character>();
            LoginScene.Set(character, "loadOnAwake", false);
            LoginScene.Set(character, "materialsConfigurations", new Utilities.MaterialsConfigurations());
            foreach (var kind in new[] { "boy", "girl", "robot" })
            {
                var model = new GameObject(kind);
                model.transform.SetParent(avatar.transform);
                LoginScene.Set(character, kind, model);
            }
            avatar.SetActive(true);

            var holder = new GameObject("Devourer");
            holder.SetActive(false);
            var devourer = holder.AddComponent<OverworldDevourer>();
            LoginScene.Set(devourer, "center", Vector3.zero);
            LoginScene.Set(devourer, "detectionRadius", 5f);
            LoginScene.Set(devourer, "motionSpeed", 2f);
            holder.SetActive(true);

            StandIn.Run(1f);
            Assert.Equal(Vector3.zero, holder.transform.position);
            player.transform.position = new Vector3(20f, 0f, 0f);
            StandIn.Frame();
            player.transform.position = new Vector3(4f, 0f, 0f);
            StandIn.Run(0.5f);
            Assert.True(holder.transform.position.x > 0.5f);

            player.transform.position = new Vector3(40f, 0f, 0f);
            Assert.True(Until(() => holder.transform.position.x > 5f));
            Assert.True(Until(() => holder.transform.position.magnitude <= 0.5f));
            StandIn.Run(1f);
            Assert.True(holder.transform.position.magnitude <= 0.5f);
        }

        [Fact]
        public void FigureDetectorTurnsStrokesIntoFigures()
        {
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            var holder = new GameObject("Figure Detector");
            holder.SetActive(false);
            holder.AddComponent<LineRenderer>();
            var detector = holder.AddComponent<CatFigures.FigureDetector>();
            LoginScene.Set(detector, "points", new List<Vector2>());
            LoginScene.Set(detector, "lineRenderer", holder.GetComponent<LineRenderer>());
            holder.SetActive(true);

            float w = Screen.width, h = Screen.height;
            Assert.Equal(Figures.horizontal, Stroke(detector, new Vector2(0.2f * w, 0.5f * h), new Vector2(0.8f * w, 0.5f * h)));
            Assert.Equal(Figures.vertical, Stroke(detector, new Vector2(0.5f * w, 0.8f * h), new Vector2(0.5f * w, 0.2f * h)));
            Assert.Equal(Figures.down, Stroke(detector, new Vector2(0.2f * w, 0.8f * h), new Vector2(0.5f * w, 0.2f * h), new Vector2(0.8f * w, 0.8f * h)));
            Assert.Equal(Figures.up, Stroke(detector, new Vector2(0.2f * w, 0.2f * h), new Vector2(0.5f * w, 0.8f * h), new Vector2(0.8f * w, 0.2f * h)));
            Assert.Equal(Figures.left, Stroke(detector, new Vector2(0.8f * w, 0.8f * h), new Vector2(0.2f * w, 0.5f * h), new Vector2(0.8f * w, 0.2f * h)));
            Assert.Equal(Figures.right, Stroke(detector, new Vector2(0.2f * w, 0.8f * h), new Vector2(0.8f * w, 0.5f * h), new Vector2(0.2f * w, 0.2f * h)));
            Assert.Equal(Figures.lightning, Stroke(detector, new Vector2(0.2f * w, 0.9f * h), new Vector2(0.8f * w, 0.7f * h), new Vector2(0.2f * w, 0.5f * h), new Vector2(0.8f * w, 0.3f * h), new Vector2(0.2f * w, 0.1f * h)));
        }
    }
}
