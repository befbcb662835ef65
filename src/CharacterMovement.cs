/*
 * Moves the character root from keyboard axes on desktop editors and the Windows player, or from
 * an on-screen joystick elsewhere, turns the active boy, girl or robot model toward the
 * camera-relative direction, and drives its Animator "Speed" float. Awake wires callbacks on every
 * ICharacterSuscribe found in the scene and on each banner sequence, and these callbacks set the
 * posibleMove flag. Start then picks the Animator of the model that matches the character type.
 * Update does nothing while loading or paused. When posibleMove is true it only zeroes the
 * animation speed; otherwise it reads input, moves through MoveTowardTarget and rotates through
 * RotateTowardVector, raising onMove with each new position.
 */
using Banners;
using System;
using UnityEngine;
using System.Linq;

public class CharacterMovement : MonoBehaviour
{
    /// <summary>
    /// Input below this magnitude still drives the animator but does not move the character. For
    /// example, a stick at 0.5 animates in place, while 0.6 moves at full speed because the
    /// direction is normalized.
    /// </summary>
    private const float THRESHOLD_TO_MOVE = .52f;
    [Header("Components")]
    [SerializeField] private float speed;
    [SerializeField] private float rotationSpeed;
    /// <summary>
    /// When true, Update holds the animation at rest and ignores input; when false, input moves the
    /// character.
    /// </summary>
    [SerializeField] private bool posibleMove;
    private Character character;
    [Header("Components")]
    [SerializeField] private Camera playerCamera;
    private Animator antr;
    private FixedJoystick joystick;
    private bool isPosibleMove;
    public Action<Vector3> onMove;
    public float Pspeed { get => speed; set => speed = value; }
    public float ProtationSpeed { get => rotationSpeed; set => rotationSpeed = value; }
    public bool PposibleMove { get => posibleMove; }
    public Camera PPlayerCamera { get => playerCamera; set => playerCamera = value; }

    void Awake()
    {
        character = GetComponent<Character>();
        // This is null when no FixedJoystick exists in the scene, and Update checks for that
        // before using it.
        joystick = FindObjectOfType<FixedJoystick>();

        // Only objects present when Awake runs are wired. The assignments replace any delegates
        // already set on these properties rather than adding to them.
        var iCharacterSuscribeInterfaces = FindObjectsOfType<MonoBehaviour>().OfType<ICharacterSuscribe>();

        foreach (var item in iCharacterSuscribeInterfaces)
        {
            item.OnActiveMovement = () =>
            {
                PosibleMove(false);
            };
            item.OnUnactiveMovement = () =>
            {
                PosibleMove(true);
            };
        }

        // BannerContainer._Instance must already exist when this Awake runs.
        foreach (var item in BannerContainer._Instance.Sequences)
        {
            item.OnActiveMovement = () => PosibleMove(false);
            item.OnUnactiveMovement = () => PosibleMove(true);
        }
    }

    private bool PosibleMove(bool movePlayer)
    {
        posibleMove = movePlayer;
        return posibleMove;
    }

    /// <summary>
    /// Public counterpart of PosibleMove: passing true stops movement, passing false allows it, and
    /// it returns the new flag.
    /// </summary>
    public bool CanMove(bool movePlayer)
    {
        posibleMove = movePlayer;
        return posibleMove;
    }

    void Start()
    {
        // Start runs after Awake, so character is already set; antr is assigned only for the three
        // listed types.
        switch (character.Ptype)
        {
            case Character.Type.boy:
                antr = character.Pboy.GetComponent<Animator>();
                break;
            case Character.Type.girl:
                antr = character.Pgirl.gameObject.GetComponent<Animator>();
                break;
            case Character.Type.robot:
                antr = character.Probot.gameObject.GetComponent<Animator>();
                break;
        }
    }

    void Update()
    {
        // On desktop editors and the Windows player, the on-screen joystick is hidden on any frame
        // it is active, because keyboard axes are read instead.
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer)
            if (joystick != null && joystick.gameObject.activeSelf)
                joystick.gameObject.SetActive(false);

        // These checks come after the joystick hiding, so the joystick stays hidden even while
        // input is ignored.
        if (Loading.isPlaying) return;
        if (PauseGameManager.Instance.paused) return;

        if (posibleMove)
        {
            antr.SetFloat("Speed", 0);
        }
        else
        {
            var input = Vector3.zero;

            if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer)
                input = new Vector3(Input.GetAxisRaw("Horizontal"), 0, Input.GetAxisRaw("Vertical"));
            else if (joystick != null)
                input = new Vector3(joystick.Horizontal, 0, joystick.Vertical);

            // Raw keyboard diagonals give a magnitude of about 1.41, so the Speed parameter can go
            // above 1 on desktop.
            antr.SetFloat("Speed", input.magnitude);

            // Normalizing makes the movement speed independent of how far the stick is pushed once
            // the threshold is passed.
            if (input.magnitude >= THRESHOLD_TO_MOVE)
                RotateTowardVector(MoveTowardTarget(input.normalized));
        }
    }

    Vector3 MoveTowardTarget(Vector3 direction)
    {
        // Rotates the input around world Y by the camera's yaw, so forward on the stick means
        // forward relative to the camera. For example, a yaw of 90 turns input (0,0,1) into
        // (1,0,0).
        direction = Quaternion.Euler(0, playerCamera.gameObject.transform.eulerAngles.y, 0) * direction;

        // This moves the root object, while rotation is applied only to the child model, so the
        // root keeps its own orientation.
        transform.position += direction * (Pspeed * Time.deltaTime);
        onMove?.Invoke(transform.position);

        return direction.normalized;
    }

    void RotateTowardVector(Vector3 direction)
    {
        // Guards LookRotation against a zero vector.
        if (direction.magnitude == 0)
            return;

        switch (character.Ptype)
        {
            case Character.Type.boy:
                // ProtationSpeed is a per-frame step in degrees and is not scaled by deltaTime, so
                // the turning rate follows the frame rate.
                character.Pboy.transform.rotation =
                    Quaternion.RotateTowards(
                        character.Pboy.transform.rotation,
                        Quaternion.LookRotation(direction),
                        ProtationSpeed);
                break;
            case Character.Type.girl:
                character.Pgirl.transform.rotation =
                    Quaternion.RotateTowards(
                        character.Pgirl.transform.rotation,
                        Quaternion.LookRotation(direction),
                        ProtationSpeed);
                break;
            case Character.Type.robot:
                character.Probot.transform.rotation =
                    Quaternion.RotateTowards(
                        character.Probot.transform.rotation,
                        Quaternion.LookRotation(direction),
                        ProtationSpeed);
                break;
        }
    }
}
