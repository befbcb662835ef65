/*
 * Builds a camera command buffer that draws scene renderers in three passes. It also tells a
 * full-screen material where a tracked player sits on screen. Initialize runs Setup, which loads
 * the shader, resolves the camera, creates the HideNSeekRendererDescriptor and fills the renderer
 * queues once from the scene. If that succeeds, the queues are recorded into a command buffer
 * attached after reflections. EnqueueRenderer adds a renderer to a queue and rebuilds the buffer,
 * because recorded draws don't pick up later list changes. LateUpdate passes normalized screen
 * coordinates to the material and re-attaches the parent constraint to a Player-tagged object
 * whenever it loses its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.UI;

using RenderingQueues = System.Collections.Generic.Dictionary<RenderingCategory ,System.Collections.Generic.List<UnityEngine.Renderer>>;

[HelpURL("https://docs.example/hide-n-seek-render")]
public class HideNSeekRenderPipeline : MonoBehaviour
{
    private const string RENDERING_SHADER = "Shaders/HideNSeekRender";
    private const byte WALL_ID = 0;
    private const byte CHARACTER_ID = 1;
    private const byte LIGHTING_PASS = 0;
    private const string ATTACH_TO_TAG = "Player";

    [SerializeField] private Camera renderWindow = null;
    [SerializeField] private ParentConstraint trackingPosition = null;

    /// <summary>
    /// The buffer currently attached to the camera, kept so it can be removed before a rebuild.
    /// </summary>
    private CommandBuffer currentCommandBuffer = null;
    public bool Initialized { get; private set;}
    /// <summary>
    /// Starts true and is cleared by any failing step of Setup; Initialize reads it to decide
    /// whether to keep this component.
    /// </summary>
    private bool m_InitializationResult = true;

    private HideNSeekRendererDescriptor rendererData { get; set; }
    private RenderingQueues RenderQueues { get; set;}

    /// <summary>
    /// In the editor, fills an empty camera slot from a Camera on the same GameObject.
    /// </summary>
    private void OnValidate()
    {
        if (renderWindow == null)
            renderWindow = GetComponent<Camera>();
    }

    private void Setup()
    {
        var renderShader = Resources.Load<Shader>(RENDERING_SHADER);
        
        // A missing shader stops setup before any scene objects are created.
        if (renderShader == null) 
        {
            m_InitializationResult = false;
            return;
        }

        // Camera fallback order: the serialized camera, then the main camera, then a Camera on
        // this GameObject.
        renderWindow = renderWindow ?? Camera.main;  
        renderWindow = renderWindow ?? GetComponent<Camera>();

        if (renderWindow == null) 
        {
            m_InitializationResult = false;
            return;
        }
    
        rendererData = new HideNSeekRendererDescriptor(renderShader);
        InitializeRenderingCache();

        // The descriptor reports false if it couldn't build its material and UI objects.
        m_InitializationResult = rendererData._Initialized;
    }

    /// <summary>
    /// The queues are built only when absent, so the scene is scanned once; renderers that appear
    /// later must be added through EnqueueRenderer.
    /// </summary>
    private void InitializeRenderingCache()
    {
        if(RenderQueues == null)
        {
            RenderQueues = new RenderingQueues();
            FetchStaticObjects();
        }
    }

    public void Initialize()
    {
        if(Initialized)
        {
            Debug.LogError("The render system has been initialized already, try using \"$EnqueueRenderer\" to add new renderers to the system.");
            return;
        }
        
        Setup();

        // On failure the component removes itself and no command buffer is attached.
        if(!m_InitializationResult)
        {
            Destroy(this);
            return;
        }

        ScheduleRendering();
    }

    private void ScheduleRendering()
    {
        // A fresh buffer is recorded from the current queues each time, so the draw list is
        // captured at this moment.
        currentCommandBuffer = new CommandBuffer();
        currentCommandBuffer.name = "Forward 2D Light occlusion";

        ExecuteRenderPipeline(currentCommandBuffer);
        renderWindow.AddCommandBuffer(CameraEvent.AfterReflections, currentCommandBuffer);

        // Initialized becomes true only after the buffer is attached, which is what lets
        // LateUpdate start working.
        Initialized = true;
    }

    /// <summary>
    /// Detaches the old buffer before recording a new one so the camera doesn't run both; expects
    /// ScheduleRendering to have run first.
    /// </summary>
    private void ReSchedulleRendering()
    {
        if(currentCommandBuffer == null) 
        {
            Debug.LogError("Current command buffer is null, render pipeline consistency cannot be guaranteed!");
            return;
        }
        
        renderWindow.RemoveCommandBuffer(CameraEvent.AfterReflections, currentCommandBuffer);
        currentCommandBuffer = null;

        ScheduleRendering();
    }
    

    private void FetchStaticObjects()
    {
        // Each CommandBufferID in the scene is sorted by its _ID: 0 goes to shadow casters and 1
        // to occludees, and other values land in neither queue.
        var wallClasification = from id in FindObjectsOfType<CommandBufferID>()
                                select id;

        // GetComponent yields null for an ID object without a Renderer; RenderPass later prunes
        // such entries.
        var walls = from x in wallClasification
                    where x._ID == WALL_ID
                    select x.GetComponent<Renderer>();

        RenderQueues.Add(RenderingCategory.ShadowCasters, walls.ToList());

        var characters = from x in wallClasification
                            where x._ID == CHARACTER_ID
                            select x.GetComponent<Renderer>();

        RenderQueues.Add(RenderingCategory.Occludees, characters.ToList());

        // Only MeshRenderers without a CommandBufferID are picked up for the lit pass, so other
        // renderer types without an ID are not drawn in it.
        var lit =   from renderer in FindObjectsOfType<MeshRenderer>()  
                    let id = renderer.GetComponent<CommandBufferID>()
                    where id == null
                    select renderer;

        RenderQueues.Add(RenderingCategory.Lit, lit.ToList<Renderer>());
    }

    /// <summary>
    /// Each pass gets its own camera-sized temporary target cleared to transparent, then draws its
    /// queue, in the order walls, characters, background. The target names become global shader
    /// texture properties.
    /// </summary>
    private void ExecuteRenderPipeline(CommandBuffer commandBuffer) 
    {
        var background = Color.clear;

        SetupRenderTarget("_WallsPass", commandBuffer, -1, -1, 16, background);
        RenderPass(RenderingCategory.ShadowCasters, commandBuffer);

        SetupRenderTarget("_CharacterPass", commandBuffer, -1, -1, 16, background);
        RenderPass(RenderingCategory.Occludees, commandBuffer);

        SetupRenderTarget("_BackgroundPass", commandBuffer, -1, -1, 16, background);
        RenderPass(RenderingCategory.Lit, commandBuffer);
    }

    private void RenderPass(RenderingCategory category, CommandBuffer commandBuffer) 
    { 
        // Throws KeyNotFoundException for a category that was never added; FetchStaticObjects adds
        // all three.
        List<Renderer> queue = RenderQueues[category];
        
        // Destroyed renderers compare equal to null in Unity, so this permanently drops them along
        // with any renderer lacking a shared material.
        queue.RemoveAll((x) => x == null || x.sharedMaterial == null);

        for (int i = 0; i < queue.Count; i++)
        {
            var renderer = queue[i];
            // Active state is read while recording, so toggling an object takes effect only when
            // the buffer is rebuilt.
            if (renderer.gameObject.activeSelf)
                commandBuffer.DrawRenderer(renderer, renderer.sharedMaterial);
        }
    }

    private int SetupRenderTarget(string name, CommandBuffer commandBuffer, int width, int height, int depthBuffer, Color backgroundColor, FilterMode filterMode = FilterMode.Bilinear, bool clearColor = true, bool clearDepth = true)
    {
        //setup rendertarget
        var temp = Shader.PropertyToID(name);
        // A width and height of -1 give a target the size of the camera's pixels, with a 16-bit
        // depth buffer; the returned ID is ignored by the callers here.
        commandBuffer.GetTemporaryRT(temp, width, height, depthBuffer, filterMode);
        commandBuffer.SetRenderTarget(temp);
        commandBuffer.ClearRenderTarget(clearDepth, clearColor, backgroundColor);
        return temp;
    }

    /// <summary>
    /// Returns false when the category has no queue or already holds the renderer, so a renderer
    /// isn't drawn twice. Each successful add rebuilds the whole command buffer, and the call
    /// relies on Initialize having filled the queues.
    /// </summary>
    public bool EnqueueRenderer(RenderingCategory category, Renderer renderer)
    {
        if(RenderQueues.ContainsKey(category))
        {
            var tempList = RenderQueues[category];

            if(tempList != null)
            {
                if(!tempList.Contains(renderer))
                {
                    tempList.Add(renderer);
                    ReSchedulleRendering();
                    return true;
                }
            }
        }
        return false;
    }

    private void LateUpdate()
    {
        if(!Initialized) return;
        
        try
        {
            // Screen position in pixels, measured from the bottom-left corner.
            var aux = renderWindow.WorldToScreenPoint(trackingPosition.transform.position);
        
        
            // Dividing by the camera's pixel size gives 0 to 1 coordinates; for example, a point
            // at x 960 on a 1920-wide camera sets _CharaX to 0.5.
            rendererData._RenderMaterial.SetFloat("_CharaX", aux.x / renderWindow.pixelWidth);
            rendererData._RenderMaterial.SetFloat("_CharaY", aux.y / renderWindow.pixelHeight);

            // Re-targets the constraint when it is off, has no source, or its first source's
            // transform was destroyed.
            if(trackingPosition.constraintActive == false || trackingPosition.sourceCount == 0 || trackingPosition.GetSource(0).sourceTransform == null)
            {
                GameObject target = GameObject.FindGameObjectWithTag(ATTACH_TO_TAG);

                if(target != null)
                {  
                    // The stale first source is removed so the new target takes its place at full
                    // weight.
                    if(trackingPosition.sourceCount > 0) trackingPosition.RemoveSource(0);
                
                    ConstraintSource origen = new ConstraintSource();

                    origen.sourceTransform = target.transform;
                    origen.weight = 1;

                    trackingPosition.AddSource(origen);

                    trackingPosition.weight = 1;
                    trackingPosition.constraintActive = true;
                }
            }
        }
        catch(NullReferenceException e)
        {
            // Any null reference in this block, such as a missing material or constraint, destroys
            // the whole GameObject so the error isn't logged every frame.
            Debug.LogError($"{e}, either material or tracking transform doesn't exist, runtime mode deleting object to prevent log performance issues");
            Destroy(this.gameObject);
        }
    }
}
