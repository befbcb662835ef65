/*
 * Exercises the rendering, sorting, screen, device and effect components by building each one as a
 * scene would hold it and checking the state it leaves behind. Load adds a component to an object
 * held inactive, fills its fields through LoginScene.Set and then restores the object's former
 * active state, so Awake sees the filled fields. Inactive creates held-back objects for components
 * that need siblings or a later activation. Each test drives the components with StandIn.Frame,
 * StandIn.Send or StandIn.Run and asserts on cameras, materials, transforms and sorting orders.
 * Later sections of a test reuse earlier objects, such as the player p, whose sorting state
 * carries over.
 */
using System.Linq;
using Example;
using MaterialSwapper;
using Photon.Chat.UtilityScripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Job O1: the rendering and visual helpers and the utility scripts, set up as a scene would hold them.
    /// </summary>
    public class VisualTests : GameTest
    {
        /// <summary>Adds a component to an inactive object, sets its serialized fields, then activates it (Awake runs as on load).</summary>
        static T Load<T>(GameObject obj, params (string Field, object Value)[] fields) where T : Component
        {
            // The former active state is read first and restored at the end, so an object that
            // came in inactive stays inactive and its Awake waits until the caller activates it,
            // as with the shadow centre and the post-effect canvas.
            bool active = obj.activeSelf;
            // Deactivating before AddComponent holds back Awake; without it Awake would run on
            // default field values before the loop below sets them.
            obj.SetActive(false);
            var component = obj.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                LoginScene.Set(component, field, value);
            }

            obj.SetActive(active);
            return component;
        }

        /// <summary>
        /// Creates an object that is already inactive and adds each listed type, so the sibling
        /// components exist before Load adds the component under test and before anything is
        /// activated.
        /// </summary>
        static GameObject Inactive(string name, params System.Type[] types)
        {
            var obj = new GameObject(name);
            obj.SetActive(false);
            foreach (var type in types)
            {
                obj.AddComponent(type);
            }

            return obj;
        }

        [Fact]
        public void PostProcessingCamerasRenderThroughTheirMaterials()
        {
            // The MainCamera tag makes this camera the one Camera.main returns.
            var camObj = new GameObject("Main Camera") { tag = "MainCamera" };
            var cam = camObj.AddComponent<Camera>();
            // With resolutionScale 0.5 the render texture is later expected at 540 by 960, half of
            // each side of the 1080 by 1920 screen that the safe-area rectangles in this class
            // also imply.
            var post = Load<PostProcessing>(camObj, ("resolutionScale", 0.5f), ("contrast", 20f), ("saturation", -10f));
            // Single expects exactly one RawImage with this name in the scene and throws if there
            // is none or more than one.
            var image = Object.FindObjectsOfType<RawImage>().Single(i => i.name == "PostProcessing Image");
            var output = image.GetComponentInParent<Canvas>().worldCamera;
            // Before Enable the effect is off and the camera renders straight to the screen, while
            // the material already carries the contrast and saturation values.
            Assert.False(post.EffectEnabled);
            Assert.Null(cam.targetTexture);
            Assert.NotNull(image.material.shader);
            Assert.Equal(20f, image.material.GetFloat("_Contrast"));
            Assert.Equal(-10f, image.material.GetFloat("_Saturation"));
            Assert.Equal("PostProcessing Output", output.name);

            // After Enable the output camera is active and the main camera renders into the
            // image's texture; Disable clears the flag again.
            post.Enable();
            Assert.True(output.gameObject.activeSelf);
            Assert.Same(image.texture, cam.targetTexture);
            Assert.Equal((540, 960), (cam.targetTexture.width, cam.targetTexture.height));
            post.Disable();
            Assert.False(post.EffectEnabled);

            // The shadow composition: three cameras into three textures of one material, centred on its object.
            cam.targetTexture = null;
            // The main camera's target was cleared just above, so the _MainTex3 check below cannot
            // pass on a texture left over from the post-processing run.
            var obstacles = new GameObject("ObstacleRenderer").AddComponent<Camera>();
            var players = new GameObject("PlayersRenderer").AddComponent<Camera>();
            // Only the main camera is set to 40 degrees; the two renderers are expected to copy
            // that field of view.
            cam.fieldOfView = 40f;
            var mat = new Material(Shader.Find("Post Shadow"));
            var center = Inactive("Shadow Center");
            // The centre lies 10 units straight ahead of the main camera at the origin, so it
            // projects to the middle of the viewport, which gives the expected 0.5 for both
            // _CenterX and _CenterY.
            center.transform.position = new Vector3(0f, 0f, 10f);
            // The object is still inactive, so the configurator's Awake waits for the SetActive
            // call below, after the material is in place.
            Load<PostShadowConfigurator>(center, ("mat", mat));
            center.SetActive(true);
            StandIn.Frame();
            Assert.Equal(40f, obstacles.fieldOfView);
            Assert.Equal(40f, players.fieldOfView);
            Assert.Same(obstacles.targetTexture, mat.GetTexture("_MainTex"));
            Assert.Same(players.targetTexture, mat.GetTexture("_MainTex2"));
            Assert.Same(cam.targetTexture, mat.GetTexture("_MainTex3"));
            Assert.Equal(0.5f, mat.GetFloat("_CenterX"), 3);
            Assert.Equal(0.5f, mat.GetFloat("_CenterY"), 3);

            // A post-effect canvas lays one full-screen plane per effect, earlier effects further back.
            var blur = new PhysicalPostEffect();
            // Each effect is a plain object, not a component, so its shader is set directly on the
            // instance before the array is handed to the canvas.
            var glow = new PhysicalPostEffect();
            LoginScene.Set(blur, "shader", Shader.Find("Blur"));
            LoginScene.Set(glow, "shader", Shader.Find("Glow"));
            var fxObj = Inactive("Post Effects");
            // With two effects, the first (blur) is expected at z 0.2 and the second (glow) at z
            // 0.1, a step of 0.1 per effect.
            Load<PostEffectCanvas>(fxObj, ("effects", new[] { blur, glow }), ("orderInLayer", 4));
            fxObj.SetActive(true);
            var canvas = fxObj.GetComponent<Canvas>();
            Assert.Equal(4, canvas.sortingOrder);
            Assert.Equal(0.2f, canvas.transform.Find("Blur").position.z, 3);
            Assert.Equal(0.1f, canvas.transform.Find("Glow").position.z, 3);
        }

        /// <summary>A player whose look is a RawImage under its own canvas, plus a mesh and a sprite.</summary>
        static (GameObject Player, RawImage Look, Canvas Canvas, Collider Collider) Player(Shader normal)
        {
            var player = new GameObject("Player") { tag = "Player" };
            var collider = player.AddComponent<BoxCollider>();
            // The mesh order 3 and the canvas order 5 are the lowest and highest orders that the
            // mesh sorter reads later; the sprite keeps its default order of 0.
            player.AddComponent<MeshRenderer>().sortingOrder = 3;
            var canvas = new GameObject("Look Canvas").AddComponent<Canvas>();
            canvas.transform.SetParent(player.transform);
            canvas.sortingOrder = 5;
            var look = new GameObject("Look", typeof(RectTransform)).AddComponent<RawImage>();
            look.transform.SetParent(canvas.transform);
            // Each look gets its own material instance, so swapping its shader changes only this
            // player.
            look.material = new Material(normal);
            var sprite = new GameObject("Shadow").AddComponent<SpriteRenderer>();
            sprite.transform.SetParent(player.transform);
            return (player, look, canvas, collider);
        }

        [Fact]
        public void OccludedPlayerSwapsShaderAndSortingUntilItLeaves()
        {
            Shader normal = Shader.Find("Normal"), occluded = Shader.Find("Occluded"), occluder = Shader.Find("Occluder");
            // The three heights become the look's y position on entering an Occluded trigger, on
            // entering an Occluder trigger and on leaving; the two orders become the look canvas
            // order on entering and on leaving.
            Load<CharacterMaterialSwapper>(new GameObject("Material Swapper"), ("compareTag", "Player"), ("normal", normal),
                ("occluded", occluded), ("occluder", occluder), ("enterOrderInLayer", 12), ("exitOrderInLayer", 5),
                ("enterHeightOccluded", 2f), ("enterHeightOccludder", 3f), ("exitHeight", 1f));
            var behind = Load<MaterialSwapTrigger>(new GameObject("Building"), ("compareTag", "Player"), ("occlusionType", EOcclusionType.Occluded));
            var front = Load<MaterialSwapTrigger>(new GameObject("Tree"), ("compareTag", "Player"), ("occlusionType", EOcclusionType.Occluder));
            var p = Player(normal);

            // Stay is sent twice to show that repeated calls give the same state: the occluded
            // shader, y 2 and canvas order 12.
            StandIn.Send(behind.gameObject, "OnTriggerStay", p.Collider);
            StandIn.Send(behind.gameObject, "OnTriggerStay", p.Collider);
            Assert.Same(occluded, p.Look.material.shader);
            Assert.Equal(2f, p.Look.transform.position.y);
            Assert.Equal(12, p.Canvas.sortingOrder);
            // While the building still holds the player, a stay from the tree does not replace the
            // occluded shader.
            StandIn.Send(front.gameObject, "OnTriggerStay", p.Collider);
            Assert.Same(occluded, p.Look.material.shader);

            // Leaving restores the normal shader, y 1 and order 5; only after that does a stay
            // from the tree apply the occluder shader at y 3.
            StandIn.Send(behind.gameObject, "OnTriggerExit", p.Collider);
            Assert.Same(normal, p.Look.material.shader);
            Assert.Equal(1f, p.Look.transform.position.y);
            Assert.Equal(5, p.Canvas.sortingOrder);
            StandIn.Send(front.gameObject, "OnTriggerStay", p.Collider);
            Assert.Same(occluder, p.Look.material.shader);
            Assert.Equal(3f, p.Look.transform.position.y);
            StandIn.Send(front.gameObject, "OnTriggerExit", p.Collider);
            Assert.Same(normal, p.Look.material.shader);

            // Mesh sorting around the player: behind its lowest order, or in front of its highest.
            var wall = new GameObject("Wall").AddComponent<MeshRenderer>();
            var awning = new GameObject("Awning").AddComponent<MeshRenderer>();
            // Both flags make the sorter read the mesh (3) and the look canvas (5) but not the
            // sprite (0); if the sprite were counted, the lowest order would be 0.
            var both = TargetRenderer.Mesh | TargetRenderer.UIElement;
            var under = Load<MeshRendererSorter>(new GameObject("Wall Zone"), ("targetRenderer", (Renderer)wall), ("sortingTargetType", SortingType.Occludee), ("targetRenderers", both));
            var over = Load<MeshRendererSorter>(new GameObject("Awning Zone"), ("targetRenderer", (Renderer)awning), ("sortingTargetType", SortingType.Occluder), ("targetRenderers", both));
            // Occludee gives the wall 3 − 2 = 1, below the lowest order; Occluder gives the awning
            // 5 + 2 = 7, above the highest.
            StandIn.Send(under.gameObject, "OnTriggerEnter", p.Collider);
            StandIn.Send(over.gameObject, "OnTriggerEnter", p.Collider);
            Assert.Equal(1, wall.sortingOrder);
            Assert.Equal(7, awning.sortingOrder);
            // On exit the wall is expected back at 0, the order it had before the player entered.
            StandIn.Send(under.gameObject, "OnTriggerExit", p.Collider);
            Assert.Equal(0, wall.sortingOrder);

            // A layer swapper sets the player's sprite and canvas order while inside.
            var swapper = Load<LayerSwapper>(new GameObject("Porch"), ("compareTag", "Player"), ("onEnterLayer", -4), ("onExitLayer", 9));
            // Enter sets both the child sprite and the canvas to −4; exit is checked only on the
            // canvas, which is expected to become 9.
            StandIn.Send(swapper.gameObject, "OnTriggerEnter", p.Collider);
            Assert.Equal(-4, p.Player.GetComponentInChildren<SpriteRenderer>().sortingOrder);
            Assert.Equal(-4, p.Canvas.sortingOrder);
            StandIn.Send(swapper.gameObject, "OnTriggerExit", p.Collider);
            Assert.Equal(9, p.Canvas.sortingOrder);

            // A fixed order in layer wins over any other code, frame after frame.
            var sign = new GameObject("Sign").AddComponent<SpriteRenderer>();
            // The first frame lets the component apply 6; the order is then overwritten with 0,
            // and the next frame must set it back.
            Load<OrderInLayer>(sign.gameObject, ("orderInLayer", 6));
            StandIn.Frame();
            sign.sortingOrder = 0;
            StandIn.Frame();
            Assert.Equal(6, sign.sortingOrder);
        }

        [Fact]
        public void ScreenHelpersFollowTheScreenAndTheCamera()
        {
            // The safe area pads the panel, in canvas units (half the pixels on a 540-wide canvas).
            Screen.StandInSetSafeArea(new Rect(0f, 80f, 1080f, 1780f));
            // The canvas is 540 units wide on a 1080-pixel screen, so each pixel of inset counts
            // 0.5 units: 80 px at the bottom give 40, and the 60 px left above 80 + 1780 on a
            // 1920-pixel screen give −30 on offsetMax.
            var canvas = new GameObject("Canvas", typeof(RectTransform)).GetComponent<RectTransform>();
            canvas.sizeDelta = new Vector2(540f, 960f);
            // Stretched anchors with zero size make the panel fill the canvas, so its offsets
            // equal the insets alone.
            var panel = new GameObject("Safe Panel", typeof(RectTransform)).GetComponent<RectTransform>();
            panel.SetParent(canvas);
            panel.anchorMin = Vector2.zero;
            panel.anchorMax = Vector2.one;
            panel.sizeDelta = Vector2.zero;
            panel.gameObject.AddComponent<SafeArea>();
            StandIn.Frame();
            Assert.Equal(new Vector2(0f, 40f), panel.offsetMin);
            Assert.Equal(new Vector2(0f, -30f), panel.offsetMax);

            // A notch at each side: the 60 px insets stay 30 canvas units, frame after frame, though the panel narrows.
            Screen.StandInSetSafeArea(new Rect(60f, 80f, 960f, 1780f));
            // Several frames are checked to show that the insets do not grow each frame as the
            // panel narrows; 60 px on the left and 1080 − 60 − 960 = 60 px on the right both give
            // 30 units.
            for (int frame = 0; frame < 4; frame++)
            {
                StandIn.Frame();
                Assert.Equal(new Vector2(30f, 40f), panel.offsetMin);
                Assert.Equal(new Vector2(-30f, -30f), panel.offsetMax);
            }

            // The 2D scenery hangs in front of a Cinemachine camera, facing it.
            var camObj = new GameObject("Main Camera") { tag = "MainCamera" };
            var cam = camObj.AddComponent<Camera>();
            camObj.AddComponent<Cinemachine.CinemachineBrain>();
            camObj.transform.position = new Vector3(0f, 10f, -10f);
            // The scenery is expected to become a child of the camera at a fixed local offset for
            // this camera's settings.
            var scenery = Load<TwoDimensionalCamera>(new GameObject("2D Scenery"), ("mainCamera", cam));
            Assert.Same(camObj.transform, scenery.transform.parent);
            Assert.True(Vector3.Distance(new Vector3(0f, -1.233997f, 5.784088f), scenery.transform.localPosition) < 1e-4f);

            // A billboard faces the perspective camera; on an orthographic one it lies parallel to the screen.
            var board = new GameObject("Board");
            // The board sits 10 units in front of the camera at (0, 10, −10) and level with it, so
            // facing the camera means a forward of −z.
            board.transform.position = new Vector3(0f, 10f, 0f);
            Load<Billboard>(board, ("paralell", true));
            StandIn.Frame();
            Assert.True(Vector3.Distance(Vector3.back, board.transform.forward) < 1e-4f);
            // With an orthographic camera tilted 30 degrees about x, the board is expected to take
            // the camera's own forward instead of looking at the camera's position.
            cam.orthographic = true;
            camObj.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
            StandIn.Frame();
            Assert.True(Vector3.Distance(camObj.transform.forward, board.transform.forward) < 1e-4f);

            // A stencil mask sits a quarter of the way from its target to the camera and looks at the camera.
            var target = new GameObject("Target").transform;
            // With t 0.25 the mask lies at target + 0.25 × (camera − target) = (0, 10, 10) + 0.25
            // × (0, 0, −20) = (0, 10, 5), and looking at the camera from there gives a forward of
            // −z.
            target.position = new Vector3(0f, 10f, 10f);
            var mask = Load<StencilMask>(new GameObject("Mask"), ("t", 0.25f), ("cam", cam), ("targetTransform", target));
            StandIn.Frame();
            Assert.True(Vector3.Distance(new Vector3(0f, 10f, 5f), mask.transform.position) < 1e-4f);
            Assert.True(Vector3.Distance(Vector3.back, mask.transform.forward) < 1e-4f);
        }

        [Fact]
        public void UtilityScriptsSetUpTheDeviceAndTheUi()
        {
            Load<FPSManager>(new GameObject("FPS"), ("frameRate", 60));
            Assert.Equal(60, Application.targetFrameRate);

            // The gyroscope is turned on only where the device has one.
            new GameObject("Gyro Off").AddComponent<global::Gyroscope>();
            // The first gyroscope runs under the default platform, which leaves the gyro off and
            // logs nothing; setting Android before adding the second makes it enable the gyro and
            // log the state.
            StandIn.Frame();
            Assert.False(Input.gyro.enabled);
            Assert.DoesNotContain(Debug.StandInLog, l => l.Contains("Gyro enabled"));
            Application.platform = RuntimePlatform.Android;
            new GameObject("Gyro On").AddComponent<global::Gyroscope>();
            StandIn.Frame();
            Assert.True(Input.gyro.enabled);
            Assert.Contains(Debug.StandInLog, l => l.Contains("Gyro enabled = True"));

            // A chat scene without an event system gets one; the placeholder goes away on start.
            foreach (var es in Object.FindObjectsOfType<EventSystem>())
            {
                // DestroyImmediate removes the systems at once, so the spawner added next finds a
                // scene without one.
                Object.DestroyImmediate(es.gameObject);
            }

            new GameObject("Spawner").AddComponent<EventSystemSpawner>();
            var placeholder = new GameObject("Placeholder");
            placeholder.AddComponent<OnStartDelete>();
            // Two frames run before the checks on the spawned system with its input module and on
            // the deleted placeholder.
            StandIn.Frame();
            StandIn.Frame();
            Assert.NotNull(Object.FindObjectOfType<EventSystem>().GetComponent<StandaloneInputModule>());
            // Unity's overloaded == reports a destroyed object as null while the C# reference
            // itself stays set, which Assert.Null would not detect.
            Assert.True(placeholder == null);

            // A text button turns the hover colour under the pointer only while its selectable is interactable.
            var textObj = new GameObject("Send", typeof(RectTransform));
            var button = textObj.AddComponent<Button>();
            var hover = textObj.AddComponent<TextButtonTransition>();
            // The Selectable is assigned by hand; its interactable flag decides whether entering
            // changes the colour.
            hover.Selectable = button;
            var text = textObj.GetComponent<Text>();
            // The pointer handlers are called directly with null event data.
            hover.OnPointerEnter(null);
            Assert.Equal(Color.black, text.color);
            hover.OnPointerExit(null);
            Assert.Equal(Color.white, text.color);
            // With the button not interactable, entering leaves the text white.
            button.interactable = false;
            hover.OnPointerEnter(null);
            Assert.Equal(Color.white, text.color);
        }

        [Fact]
        public void EffectHelpersRunTheirTransitionAndFitTheirParticles()
        {
            // The dissolve captures the camera, spins and fades it over 1 s + 0.5 s, then turns itself off.
            var camObj = Inactive("Transition Camera", typeof(Camera));
            // The image starts inactive, so the check after activation shows that the transition
            // turns it on.
            var img = new GameObject("Transition Image", typeof(RectTransform)).AddComponent<RawImage>();
            img.gameObject.SetActive(false);
            var transition = Load<CameraDisolveTransition>(camObj, ("shader", Shader.Find("Dissolve")), ("img", img),
                ("angularVelocity", 90f), ("scaleVelocity", 0.5f), ("speed", 1f));
            // Both durations are set after Load and before the camera object is activated, making
            // the whole run 1 + 0.5 = 1.5 s.
            transition.rotatedDisolutionDuration = 1f;
            transition.fadeOutDuration = 0.5f;
            camObj.SetActive(true);
            Assert.True(img.gameObject.activeSelf);
            // Halfway through the rotation the image is still shown and already holds the captured
            // texture.
            StandIn.Run(0.5f);
            Assert.True(img.gameObject.activeSelf);
            Assert.NotNull(img.texture);
            // Until is given 3 s, twice the 1.5 s run, for the component to turn off its own
            // camera object.
            Assert.True(Until(() => !camObj.activeSelf, 3f));
            Assert.False(img.gameObject.activeSelf);

            // The answer feedback's tail points at the head and its particles live just long enough to reach it.
            var root = new GameObject("Canvas", typeof(RectTransform));
            root.AddComponent<CanvasScaler>();
            root.GetComponent<RectTransform>().sizeDelta = new Vector2(540f, 960f);
            var head = new GameObject("Head", typeof(RectTransform)).GetComponent<RectTransform>();
            var tail = new GameObject("Tail", typeof(RectTransform)).GetComponent<RectTransform>();
            head.SetParent(root.transform);
            tail.SetParent(root.transform);
            // The head lies 500 units to the right of the tail, at the same height.
            head.position = new Vector3(1040f, 500f, 0f);
            tail.position = new Vector3(540f, 500f, 0f);
            var particles = new GameObject("Trail").AddComponent<ParticleSystem>();
            particles.transform.SetParent(tail);
            // The trail's particles move along its local y at 50 units per second.
            var velocity = particles.velocityOverLifetime;
            velocity.y = 50f;
            Load<FeedbackVfx>(new GameObject("Feedback"), ("headVfx", head), ("tailVfx", tail)).transform.SetParent(root.transform);
            StandIn.Frame();
            // Rotating the tail by 270 degrees about z turns its local +y into world +x, toward
            // the head; the asserted 5 s at 50 units per second is 250 units of travel.
            Assert.Equal(5f, particles.main.startLifetime.constant, 3);
            Assert.Equal(270f, tail.eulerAngles.z, 2);

            // Line particles emit from the line's shape, rebaked each frame.
            var emitter = new GameObject("Emitter").AddComponent<ParticleSystem>();
            var lineObj = Inactive("Line", typeof(LineRenderer));
            // The line object stays inactive while Load adds the component, so the first bake
            // happens only after both points are set and the object is activated.
            Load<LineParticles>(lineObj, ("targetSystem", emitter));
            var line = lineObj.GetComponent<LineRenderer>();
            // Position 0 keeps its default (0, 0, 0) and position 1 becomes (3, 0, 0), so the
            // emitter's shape mesh is expected to hold exactly these two vertices, in order.
            line.positionCount = 2;
            line.SetPosition(1, new Vector3(3f, 0f, 0f));
            lineObj.SetActive(true);
            StandIn.Frame();
            Assert.Equal(new[] { Vector3.zero, new Vector3(3f, 0f, 0f) }, emitter.shape.mesh.vertices);
        }
    }
}
