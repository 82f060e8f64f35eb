/*
 * Drives a first-person player: walking through a CharacterController with gravity, mouse look,
 * head bob and footsteps that depend on the ground surface, plus interaction by raycast. Each
 * frame, Update reads input, sizes the crosshair by whether its ray hits something usable, and
 * sends left clicks to TryInteract (or to a slider drag in progress) and right clicks to TryGrab.
 * LateUpdate then applies mouse look unless a transition, a screen view or a drag blocks it.
 * Clicking an OfficeView runs TransitionTo, which stores a pose to come back to, moves the body
 * onto the view's camera target and enters inspection mode; the exit key runs TransitionBack,
 * which either walks back or returns to the view that was left. The isTransitioning and
 * isInspecting flags are the shared state that gates movement, look and crosshair handling, and
 * StartInChair builds the same seated state at once without animation.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Needs a CharacterController on the same GameObject, fetched in Start, and a playerCamera
/// transform. The camera's local rotation carries pitch, while this object's rotation carries yaw
/// when walking.
/// </summary>
public class AdvancedPlayerController : MonoBehaviour
{
    [Header("Základní nastavení")]
    public float moveSpeed = 5f;
    /// <summary>
    /// Added to velocity.y once per frame in HandleMovement, scaled by deltaTime, so it acts as a
    /// downward acceleration in units per second squared.
    /// </summary>
    public float gravity = -9.81f;

    [Header("Přechody")]
    public float transitionDuration = 1f;

    [Header("Myš a Smoothing")]
    public float mouseSensitivity = 0.2f;

    [Range(0f, 0.3f)]
    public float inspectionSmoothTime = 0.1f;

    [Header("Omezení inspekce")]
    public float horizontalLimit = 90f;

    [Header("Crosshair Efekty")]
    public float hoverScaleFactor = 2f;
    /// <summary>
    /// Rate for the per-frame Lerp toward the target scale: at 15 and 60 fps, each frame closes a
    /// quarter of the remaining gap.
    /// </summary>
    public float animationSpeed = 15f;

    [Header("Ovládání")]
    public Key exitInspectionKey = Key.Space;

    [Header("Head Bobbing & Kroky")]
    public bool enableHeadBob = true;
    /// <summary>
    /// Radians added to bobTimer per second. At 14 the vertical bob has a period of about 0.45 s
    /// (2π/14), and the sideways sway uses half the angle, so it takes twice as long.
    /// </summary>
    public float bobFrequency = 14f;
    /// <summary>
    /// Peak vertical offset of the camera in local units; the sideways sway peaks at half of this.
    /// </summary>
    public float bobAmplitude = 0.05f;
    /// <summary>
    /// Compared with distanceMoved, which grows by currentSpeed times deltaTime. With moveSpeed 5
    /// and a value of 1.5, a step plays roughly every 0.3 s.
    /// </summary>
    public float stepDistance = 1.5f; // Vzdálenost mezi kroky
    public Transform playerCamera;

    [Header("UI")]
    public GameObject crosshairObject;
    /// <summary>
    /// Captured in Start. It is the base for hover growth and the scale the crosshair eases back
    /// to.
    /// </summary>
    private Vector3 initialCrosshairScale;

    [Header("Zvuky kroků")]
    public AudioSource footstepSource;    // AudioSource na hráči či v kameře
    /// <summary>
    /// The default list, used when the ground ray misses or hits anything not tagged Grass.
    /// </summary>
    public AudioClip[] floorClips;        // např. zvuk linolea
    public AudioClip[] grassClips;        // např. zvuk trávy

    // Interní proměnné pro Bob
    private float bobTimer = 0f;
    /// <summary>
    /// Rest position recorded in Start. Bob offsets are added to it, and the camera eases back to
    /// it when idle or airborne.
    /// </summary>
    private Vector3 defaultCameraLocalPos;
    /// <summary>
    /// Distance counted since the last footstep; reset to 0 each time a sound plays.
    /// </summary>
    private float distanceMoved = 0f;
    /// <summary>
    /// Set by HandleMovement to moveSpeed while any movement key is held and to 0 otherwise. It
    /// reflects keys held, not how far the controller actually moved.
    /// </summary>
    private float currentSpeed;

    /// <summary>
    /// True while seated at an OfficeView. It turns off walking and head bob and switches
    /// HandleMouseLook to the seated or close-up branch.
    /// </summary>
    private bool isInspecting = false;
    /// <summary>
    /// True during both transition coroutines and the startup delay; HandleInput, LateUpdate and
    /// HandleCrosshair return early while it is set.
    /// </summary>
    private bool isTransitioning = false;
    private InteractionType currentInteractionType = InteractionType.Chair_View;
    /// <summary>
    /// Only the y component is used, as the accumulated vertical fall speed.
    /// </summary>
    private CharacterController controller;
    private Vector3 velocity;
    /// <summary>
    /// Camera pitch in degrees, kept in signed form so Clamp works. It grows when the mouse moves
    /// down, because mouse Y is subtracted.
    /// </summary>
    private float xRotation = 0f;

    // Proměnné pro otočnou židli
    private float inspectionYaw = 0f; // Virtuální horizontální rotace při sezení
    /// <summary>
    /// Taken from the view's camera target rotation. The body is turned to it on arrival, and it is
    /// saved and restored through previousAnchor.
    /// </summary>
    private Quaternion inspectionAnchorRotation; // Kam v prostoru míří tělo při sezení
    private Transform currentChairObject; // Proměnná pro správnou rotaci

    /// <summary>
    /// The view the player is seated at, or null while walking.
    /// </summary>
    private OfficeView currentView;
    /// <summary>
    /// The view that was left when a second view was entered from the first, so TransitionBack can
    /// return to it.
    /// </summary>
    private OfficeView previousView;

    /// <summary>
    /// Pose TransitionBack animates to: where the body and camera were when the current transition
    /// began.
    /// </summary>
    private Vector3 returnPosition;
    private Quaternion returnBodyRotation;
    private Quaternion returnCameraRotation;

    /// <summary>
    /// Pose captured when inspection began from walking. After a return to a previous view, these
    /// become the return pose, so the next exit walks back to it.
    /// </summary>
    private Vector3 walkStartPosition;
    private Quaternion walkStartBodyRotation;
    private Quaternion walkStartCameraRotation;
    /// <summary>
    /// Set when TransitionTo starts from inside another view; it tells TransitionBack to restore
    /// that view instead of walking.
    /// </summary>
    private bool returnToPreviousInspection = false;
    private InteractionType previousType;
    private Transform previousChair;
    private Quaternion previousAnchor;

    /// <summary>
    /// SmoothDamp state for the mouse delta. Both values are zeroed after each transition so
    /// leftover motion doesn't turn the view on arrival.
    /// </summary>
    private Vector2 currentMouseDelta;
    private Vector2 mouseDeltaVelocity;

    // Proměnná pro tlačitka
    private PhysicalButton[] activeButtons;

    /// <summary>
    /// Computer of the current view with input switched on, or null; it is switched off before any
    /// other one is switched on.
    /// </summary>
    private ComputerInterface currentComputer;
    /// <summary>
    /// Click debounce: a left click within 0.2 s of the last accepted one is ignored.
    /// </summary>
    private float lastInteractTime = 0f;

    /// <summary>
    /// Look angles saved when one view is left for another, and restored when the player comes back
    /// to it.
    /// </summary>
    private float previousYaw;
    private float previousXRotation;

    /// <summary>
    /// Non-null while the left button stays held after clicking a DiagonalSlider. Mouse Y then
    /// drags it, and mouse look is paused.
    /// </summary>
    private DiagonalSlider currentSlider;

    [Header("Nastavení Myši")]
    public Texture2D defaultCursor;
    public Texture2D hoverCursor;
    public Vector2 cursorHotspot = Vector2.zero;
    /// <summary>
    /// Last hover state of the cursor, so Cursor.SetCursor is called only when that state changes.
    /// </summary>
    private bool wasHoveringMouse = false;

    [Header("Inspekce Předmětů")]
    public Transform holdPoint;
    /// <summary>
    /// Item currently at the hold point, or null. Picking up is allowed only while it is null, and
    /// placing it in a socket clears it.
    /// </summary>
    private InspectableItem currentHeldItem = null;
    /// <summary>
    /// Socket hologram that is highlighted now. It is tracked so it can be unhighlighted when the
    /// ray leaves it or moves to another socket.
    /// </summary>
    private SocketHologram currentHologram;

    private Camera mainCamera;
    private int layerMaskCrosshair;

    private BoxOpener lastBox; // Pro ukládání informace o předchazející krabici
    /// <summary>
    /// Locks and hides the cursor for walking and caches references that the other methods use
    /// without further checks.
    /// </summary>
    private void Start()
    {
        controller = GetComponent<CharacterController>();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        if (crosshairObject != null)
        {
            initialCrosshairScale = crosshairObject.transform.localScale;
        }

        // Used as a fallback when playerCamera has no Camera component, and directly by TryGrab
        // and HandleMouseCursorState.
        mainCamera = Camera.main;
        // Layermask pro crosshair - ignorování předmětů, které držíš
        layerMaskCrosshair = ~LayerMask.GetMask("HeldItem", "Player", "Ignore Raycast");

        // Zjištění výchozí pozice kamery - např. pro Bob
        if(playerCamera != null)
        {
            defaultCameraLocalPos = playerCamera.localPosition;
        }


    }

    /// <summary>
    /// Order matters here: input and the crosshair run first, then either the slider drag or a new
    /// left click. Releasing the slider returns before the right-click check, so a right click in
    /// that same frame is skipped.
    /// </summary>
    void Update()
    {
        HandleInput();
        HandleCrosshair();

        // Pokud je kurzor viditelný, řeší se jeho vzhled při najetí na objekty
        if (Cursor.visible) HandleMouseCursorState();

        // ŘÍZENÍ POSUVNÉ KULISY
        if (currentSlider != null)
        {
            // Pokud puštíš tlačítko myši, posuvník se uvolní
            if (Mouse.current.leftButton.wasReleasedThisFrame)
            {
                currentSlider = null;
                return;
            }
            else
            {
                // Čteme delta myši a posuváme
                float mouseDelta = Mouse.current.delta.y.ReadValue();
                // Passes the raw vertical pixel delta; how it turns into movement is left to
                // DiagonalSlider.Drag.
                currentSlider.Drag(mouseDelta);
            }
        }
        // Běžné stisknutí levého tlačítka (pouze pokud NEjedeme v posuvníku)
        else if (Mouse.current.leftButton.wasPressedThisFrame && Time.time - lastInteractTime > 0.2f)
        {
            // The time is stamped before TryInteract, so even a click that hits nothing starts the
            // 0.2 s lockout.
            lastInteractTime = Time.time;
            TryInteract();
        }

        // Spuštění interakce pravým tlačítkem
        if (Mouse.current.rightButton.wasPressedThisFrame)
        {
            TryGrab();
        }
    }

    /// <summary>
    /// Runs after every Update, so look is applied after this frame's movement and after any slider
    /// drag that Update started.
    /// </summary>
    void LateUpdate()
    {
        if (isTransitioning) return;

        // Pokud je aktuální pohled typu UI (počítač), rotace myší se neřeší
        if (isInspecting && currentInteractionType == InteractionType.Screen_UI)
        {
            return;
        }

        // Když táhne za posuvník kulisy, rotace se ZASTAVÍ
        // a myš slouží k přesouvání dveří
        if (currentSlider != null)
        {
            return;
        }

        // LateUpdate pro plynulou rotaci hlavy
        HandleMouseLook();
    }

    /// <summary>
    /// Reads input for exit and walking; the whole method is skipped while a transition runs.
    /// </summary>
    void HandleInput()
    {
        if (isTransitioning) return;

        // Skrze tuhle podmínku zamezím přerušení čtení komentáře.
        // Bez ní stlačení klávesy během čtení přeruší čtení, ale ne animace a scénu danou
        // Vlastně 'ukáže' hráči jinou scénu, než na jakou je napojen PaperInspector
        if (Keyboard.current[exitInspectionKey].wasPressedThisFrame && isInspecting && !PaperInspector.IsReading)
        {
            // A second press during the return is ignored by the isTransitioning check above, so
            // only one return coroutine runs at a time.
            StartCoroutine(TransitionBack());
        }

        if (!isInspecting)
        {
            HandleMovement();
            HandleHeadBobAndSteps();
        }
    }

    /// <summary>
    /// Later key checks win: W and S held together give z = -1, and A and D together give x = 1.
    /// </summary>
    void HandleMovement()
    {
        // The controller is off during inspection and transitions, so walking does nothing then.
        if (!controller.enabled) return;

        float x = 0f;
        float z = 0f;

        if (Keyboard.current.wKey.isPressed) z = 1f;
        if (Keyboard.current.sKey.isPressed) z = -1f;
        if (Keyboard.current.aKey.isPressed) x = -1f;
        if (Keyboard.current.dKey.isPressed) x = 1f;

        currentSpeed = (x != 0f || z != 0f) ? moveSpeed : 0f;

        // When idle on the ground, both Move calls are skipped, so gravity stops building up and
        // velocity.y keeps its last small negative value.
        if (x == 0f && z == 0f && controller.isGrounded && velocity.y < 0f) return;

        Vector3 move = transform.right * x + transform.forward * z;
        controller.Move(move * moveSpeed * Time.deltaTime);

        // Resets fall speed to -2 rather than 0 on the ground, so the next Move still presses into
        // the floor and contact is kept.
        if (controller.isGrounded && velocity.y < 0f) velocity.y = -2f;
        velocity.y += gravity * Time.deltaTime;
        // Vertical motion gets its own Move. Since velocity grows by gravity*dt each frame and
        // moves by velocity*dt, fall distance grows with the square of time.
        controller.Move(velocity * Time.deltaTime);
    }

    void HandleHeadBobAndSteps()
    {
        // Bob and step sounds are both skipped when bobbing is off or no camera is assigned.
        if (!enableHeadBob || playerCamera == null) return;

        if (!controller.isGrounded)
        {
            bobTimer = 0f;
            // Easing by deltaTime*5 closes about 8 percent of the gap per frame at 60 fps.
            playerCamera.localPosition = Vector3.Lerp(playerCamera.localPosition, defaultCameraLocalPos, Time.deltaTime * 5f);
            return;
        }

        // currentSpeed is either 0 or moveSpeed, so this holds whenever a key is held and
        // moveSpeed is above 0.1.
        if (currentSpeed > 0.1f)
        {
            bobTimer += Time.deltaTime * bobFrequency;

            // Vertikální houpání (sinus)
            float newY = defaultCameraLocalPos.y + Mathf.Sin(bobTimer) * bobAmplitude;
            // Horizontální klátění (cosinus pro realistický krok do stran)
            float newX = defaultCameraLocalPos.x + Mathf.Cos(bobTimer / 2f) * (bobAmplitude * 0.5f);

            // Z is held at rest, so bobbing never pushes the camera forward or back.
            playerCamera.localPosition = new Vector3(newX, newY, defaultCameraLocalPos.z);



            // Směrodatný krok: přičítáme urazenou vzdálenost v reálném čase
            distanceMoved += currentSpeed * Time.deltaTime;

            // A step plays once the distance passes stepDistance, and the counter restarts at 0,
            // dropping any overshoot.
            if (distanceMoved > stepDistance)
            {
                PlayFootstepSound();
                distanceMoved = 0f;
            }
        }
        else
        {
            bobTimer = 0f;
            playerCamera.localPosition = Vector3.Lerp(playerCamera.localPosition, defaultCameraLocalPos, Time.deltaTime * 5f);
        }
    }

    void PlayFootstepSound()
    {
        if (footstepSource == null) return;

        // Starts from the floor sounds. The ray, cast from 0.5 units above the transform and 2
        // units down, can swap them for grass.
        AudioClip[] currentClips = floorClips; // Defaultní povrch

        // Jednoduchý raycast dole k detekci povrchu pod nohama
        if (Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out RaycastHit groundHit, 2f))
        {
            // Pokud má země tag "Grass"
            if (groundHit.collider.CompareTag("Grass"))
            {
                currentClips = grassClips;
            }
        }

        // An empty or unassigned array plays nothing, so a missing grass list on grass means
        // silence rather than the floor sound.
        if (currentClips != null && currentClips.Length > 0)
        {
            int index = Random.Range(0, currentClips.Length);
            AudioClip selected = currentClips[index];

            // Volume and pitch are randomised per step so repeats differ. They stay set on the
            // source for anything else it plays afterwards.
            footstepSource.volume = Random.Range(0.6f, 0.9f);
            footstepSource.pitch = Random.Range(0.9f, 1.1f);
            footstepSource.PlayOneShot(selected);
        }
    }

    /// <summary>
    /// Smooths the raw delta, scales it, then applies it one of three ways. Seated at a view, it
    /// clamps pitch and yaw to the view's limits and turns the chair. Seated with no view, it only
    /// pitches. Walking, it pitches the camera and yaws the body.
    /// </summary>
    void HandleMouseLook()
    {
        Vector2 rawMouseDelta = Mouse.current.delta.ReadValue();

        float dynamicSmoothTime = isInspecting ? inspectionSmoothTime : 0f;

        currentMouseDelta = Vector2.SmoothDamp(
            currentMouseDelta,
            rawMouseDelta,
            ref mouseDeltaVelocity,
            dynamicSmoothTime
        );

        float mouseX = currentMouseDelta.x * mouseSensitivity;
        float mouseY = currentMouseDelta.y * mouseSensitivity;

        if (isInspecting && currentInteractionType == InteractionType.Chair_View)
        {
            // Pokud na pozici sedí [OfficeView]
            if (currentView != null)
            {
                // Yaw is counted from the anchor rotation the body got on arrival. The limits are
                // degrees either side of the view's forward, so leftLimit 60 clamps yaw to -60.
                xRotation -= mouseY;
                xRotation = Mathf.Clamp(xRotation, -currentView.verticalLimit, currentView.verticalLimit);

                inspectionYaw += mouseX;
                inspectionYaw = Mathf.Clamp(inspectionYaw, -currentView.leftLimit, currentView.rightLimit);

                // Yaw goes onto the camera's local rotation, because the body stays fixed at the
                // anchor while seated.
                playerCamera.localRotation = Quaternion.Euler(xRotation, inspectionYaw, 0f);

                if (currentChairObject != null)
                {
                    // The chair's local yaw follows the camera, so the seat appears to swivel with
                    // the view.
                    currentChairObject.localRotation = Quaternion.Euler(0f, inspectionYaw, 0f);
                }
            }
            else
            {
                // Standardní limit pro předměty zblízka
                xRotation -= mouseY;
                // ±85 keeps the camera from flipping past straight up or down.
                xRotation = Mathf.Clamp(xRotation, -85f, 85f);
                playerCamera.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
            }
        }
        else
        {
            // FPS chůze
            xRotation -= mouseY;
            xRotation = Mathf.Clamp(xRotation, -85f, 85f);
            playerCamera.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
            // While walking, horizontal turning rotates the whole body, which changes the
            // direction WASD moves along.
            transform.Rotate(Vector3.up * mouseX);
        }
    }

    /// <summary>
    /// Casts up to 5 units, from the mouse in screen views and from the camera centre otherwise,
    /// and decides whether the target is usable. Along the way, socket holograms are highlighted
    /// while something is held, and lastBox keeps BoxOpener hover start and end calls paired. The
    /// result only sets the scale the crosshair eases toward.
    /// </summary>
    void HandleCrosshair()
    {
        if (crosshairObject == null) return;
        if (isTransitioning) return;

        // Zajištění schování křížku při manipulaci s posuvnou kulisou
        if (currentSlider != null)
        {
            // Shrinks the crosshair toward zero while dragging and skips the hover checks.
            crosshairObject.transform.localScale = Vector3.Lerp(crosshairObject.transform.localScale, Vector3.zero, Time.deltaTime * animationSpeed);
            return;
        }

        bool isHovering = false;
        Ray ray;

        if (isInspecting && currentInteractionType == InteractionType.Screen_UI)
        {
            Vector2 mousePos = Mouse.current.position.ReadValue();
            // Screen views aim at the mouse position rather than at the screen centre.
            Camera cam = playerCamera.GetComponent<Camera>();
            // Vynucení Main Camery, kdyby PlayerCamera neměla komponentu
            if (cam == null) cam = mainCamera;
            ray = cam.ScreenPointToRay(mousePos);
        }
        else
        {
            ray = new Ray(playerCamera.position, playerCamera.forward);
        }

        // QueryTriggerInteraction.Collide lets trigger colliders count as hits here.
        if (Physics.Raycast(ray, out RaycastHit hit, 5f, layerMaskCrosshair, QueryTriggerInteraction.Collide))
        {
            // Sokety se zvýrazní, pokud nad nimi držíš předmět
            if ((currentHeldItem != null || LeafGrab.isHoldingLeaf) && hit.collider.CompareTag("Socket"))
            {
                isHovering = true;
                SocketHologram holo = hit.collider.GetComponentInChildren<SocketHologram>();
                if (holo != null)
                {
                    // Moving straight from one socket to another unhighlights the old one before
                    // the new one lights up.
                    if (currentHologram != null && currentHologram != holo)
                    {
                        currentHologram.Unhighlight();
                    }
                    holo.Highlight();
                    currentHologram = holo;
                }
            }
            else
            {
                if (currentHologram != null)
                {
                    currentHologram.Unhighlight();
                    currentHologram = null;
                }
            }

            // This runs before the chain below, so a box loses hover as soon as the ray moves to
            // any other collider. If the new hit is a box, it gets OnHoverStart further down.
            if (lastBox != null && hit.collider.GetComponent<BoxOpener>() != lastBox)
            {
                lastBox.OnHoverEnd();
                lastBox = null;
            }

            // Rozšířená detekce pro schování
            if(hit.collider.GetComponent<PhysicalButton>() != null)
            {
                isHovering = true;
            }
            
            // Hlídání ikon na postu
            else if (hit.collider.GetComponent<OfficeView>() != null)
            {
                // Podobně jako u beden:
                OfficeView targetView = hit.collider.GetComponent<OfficeView>();
                // A view counts as current if it is the same object or shares the same camera
                // target transform, so a second icon for the seat you're in shows no hover.
                bool isCurrentActiveView = false;
                if (currentView != null)
                {
                    if (targetView == currentView) // Sjednocování pohledu
                    {
                        isCurrentActiveView = true;
                    }
                    else if (targetView.cameraTargetPosition == currentView.cameraTargetPosition)
                    {
                        isCurrentActiveView = true;
                    }
                }

                if (!isCurrentActiveView)
                {
                    isHovering = true;
                }
            }
            else if (hit.collider.GetComponentInParent<DraggableItem>() != null)
            {
                isHovering = true;
            }
            else if (hit.collider.GetComponentInParent<CapsuleLid>() != null)
            {
                isHovering = true;
            }
            else if (hit.collider.GetComponentInParent<TubeDoor>() != null)
            {
                isHovering = true;
            }
            else if (hit.collider.GetComponentInParent<MicrowaveDoor>() != null)
            {
                isHovering = true;
            }
            else if (hit.collider.GetComponentInParent<DiagonalSlider>() != null)
            {
                isHovering = true;
            }
            else if (hit.collider.GetComponentInParent<PaperInspector>() != null)
            {
                isHovering = true;
            }
            else if (hit.collider.GetComponent<BoxOpener>() != null)
            {
                isHovering = true;
                BoxOpener currentBox = hit.collider.GetComponent<BoxOpener>();

                if (lastBox != null && lastBox != currentBox)
                {
                    lastBox.OnHoverEnd();
                }

                // OnHoverStart is called every frame while the ray is on the box, not only when it
                // first arrives.
                currentBox.OnHoverStart();
                lastBox = currentBox;
            }
            else if (hit.collider.GetComponent<LeafGrab>() != null && !LeafGrab.isHoldingLeaf)
            {
                isHovering = true;
            }
            else if (currentHeldItem == null && !LeafGrab.isHoldingLeaf)
            {
                // Generic pickups show hover only when nothing is held, matching TryInteract,
                // which picks up only when the hands are empty.
                if (hit.collider.CompareTag("Moveable"))
                {
                    isHovering = true;
                }
                else if (hit.collider.GetComponentInParent<InspectableItem>() != null)
                {
                    isHovering = true;
                }
            }
        }
        else
        {
            if (currentHologram != null)
            {
                currentHologram.Unhighlight();
                currentHologram = null;
            }

            if (lastBox != null)
            {
                lastBox.OnHoverEnd();
                lastBox = null;
            }
        }

        // SJEDNOCENÍ ANIMACE
        // Místo rozdělování do vnitřností zaměřuju do sjednocené proměnné
        // PRO OBA STAVY se řešení scale i pozice délá v jedné proměnné.
        // Dle této podmínky se priority to, co 'zavolám' v proměnné rozhoduje
        // o velikostech animace puntíku.
        Vector3 targetScale = isHovering ? initialCrosshairScale * hoverScaleFactor : initialCrosshairScale;
        // Moves the current scale toward the target by a fraction each frame, so it eases rather
        // than snaps.
        crosshairObject.transform.localScale = Vector3.Lerp(crosshairObject.transform.localScale, targetScale, Time.deltaTime * animationSpeed);
    }

    /// <summary>
    /// Casts a 5 unit ray and acts on the first kind that matches, in this order: socket placement,
    /// pickup, microwave door, tube door, slider, lid, button, flap door, lever, view change, then
    /// paper. Each branch returns, so one click triggers at most one action.
    /// </summary>
    void TryInteract()
    {
        Ray ray;
        if (isInspecting && currentInteractionType == InteractionType.Screen_UI)
        {
            Vector2 mousePos = Mouse.current.position.ReadValue();
            Camera cam = playerCamera.GetComponent<Camera>();
            if (cam == null) cam = mainCamera;
            ray = cam.ScreenPointToRay(mousePos);
        }
        else
        {
            ray = new Ray(playerCamera.position, playerCamera.forward);
        }

        // No layer mask is passed, so this ray can hit colliders on the layers HandleCrosshair
        // ignores.
        if (Physics.Raycast(ray, out RaycastHit hit, 5f))
        {
            // 1. ZDE VKLÁDÁME PŘEDMĚT DO SOCKETU
            if (currentHeldItem != null && hit.collider.CompareTag("Socket"))
            {
                // Hands the item to the socket, then drops the reference so the hands count as
                // empty again.
                currentHeldItem.MoveToTarget(hit.transform, true, 0.8f);
                currentHeldItem = null;
                return;
            }

            // 2. ZVEDNUTÍ PŘEDMĚTU
            if (currentHeldItem == null)
            {
                // Only an object tagged Moveable that has an InspectableItem on the hit collider
                // is picked up; anything else falls through to the checks below.
                if (hit.collider.CompareTag("Moveable"))
                {
                    InspectableItem item = hit.collider.GetComponent<InspectableItem>();
                    if (item != null)
                    {
                        // Speciální logika: Promítne se rovnou a spojí se s Trayem
                        if (item.flyDirectlyToTray && item.specificTray != null)
                        {
                            // A tray item flies to its tray and is never stored as held, so the
                            // hands stay free.
                            item.MoveToTarget(item.specificTray, true, 1f); // Rychlý přesun
                            return;
                        }

                        // Stored before the move starts, so the very next click can already place
                        // it in a socket.
                        currentHeldItem = item;
                        // Normální inspekce:
                        item.MoveToTarget(holdPoint, false, 0.3f);
                        return;
                    }
                }
            }
            MicrowaveDoor door = hit.collider.GetComponentInParent<MicrowaveDoor>();
            if (door != null)
            {
                door.ToggleDoor();
                return;
            }
            TubeDoor tubeDoor = hit.collider.GetComponentInParent<TubeDoor>();
            if (tubeDoor != null)
            {
                tubeDoor.ToggleDoor();
                return;
            }
            DiagonalSlider slider = hit.collider.GetComponentInParent<DiagonalSlider>();
            if (slider != null)
            {
                // Only marks the slider; Update performs the drag until the left button is
                // released.
                currentSlider = slider; // Aktivace režimu tahání
                return;
            }
            CapsuleLid lid = hit.collider.GetComponentInParent<CapsuleLid>();
            if (lid != null)
            {
                lid.ToggleLid();
                return;
            }

            PhysicalButton button = hit.collider.GetComponent<PhysicalButton>();
            if (button != null)
            {
                button.Push();
                return;
            }
            QuickFlapDoor qDoor = hit.collider.GetComponentInParent<QuickFlapDoor>();
            if (qDoor != null)
            {
                qDoor.TriggerDoor();
                return;
            }
            SlotMachineLever lever = hit.collider.GetComponentInParent<SlotMachineLever>();
            if (lever != null)
            {
                lever.TriggerLever();
                return;
            }

            OfficeView targetView = hit.collider.GetComponent<OfficeView>();
            if (targetView != null)
            {
                // A click on the view you are already in, or on one with the same camera target,
                // does nothing.
                if (currentView != null)
                {
                    // Kontrola na stejnou referenci
                    if (targetView == currentView) return;

                    // Stačí, aby mířil na stejný bod, nemusí být stejný OfficeView
                    if (targetView.cameraTargetPosition == currentView.cameraTargetPosition)
                    {
                        return;
                    }
                }
                // Starts from the current pose, even when already seated; TransitionTo treats that
                // as entering a view from inside another.
                StartCoroutine(TransitionTo(targetView));
                return;
            }

            // Looks for the component on the hit collider first, then on its parents.
            PaperInspector inspector = hit.collider.GetComponent<PaperInspector>();
            if (inspector == null)
                inspector = hit.collider.GetComponentInParent<PaperInspector>();
            if (inspector != null)
            {
                inspector.ToggleInspection();
                return;
            }
        }
    }

    /// <summary>
    /// Right-click counterpart with a shorter 3.5 unit reach. It only starts a drag on a
    /// DraggableItem found on the hit collider or its parents.
    /// </summary>
    void TryGrab()
    {
        Ray ray;
        if (isInspecting && currentInteractionType == InteractionType.Screen_UI)
        {
            Vector2 mousePos = Mouse.current.position.ReadValue();
            ray = mainCamera.ScreenPointToRay(mousePos);
        }
        else
        {
            ray = new Ray(playerCamera.position, playerCamera.forward);
        }

        if (Physics.Raycast(ray, out RaycastHit hit, 3.5f))
        {
            DraggableItem draggable = hit.collider.GetComponentInParent<DraggableItem>();
            if (draggable != null) draggable.StartDrag();
        }
    }

    /// <summary>
    /// Records how to come back, moves the computer and button input over to the target view, and
    /// turns off the controller. It then eases body, chair and camera to the target over
    /// transitionDuration using SmoothStep. It ends by zeroing the look angles and setting the
    /// cursor and hint to match the view type.
    /// </summary>
    IEnumerator TransitionTo(OfficeView targetPoint)
    {
        // Entering from walking saves the walk pose; entering from another view saves that view's
        // state, so TransitionBack goes back only one step.
        if (!isInspecting)
        {
            walkStartPosition = transform.position;
            walkStartBodyRotation = transform.rotation;
            walkStartCameraRotation = playerCamera.localRotation;
            returnToPreviousInspection = false;
        }
        else
        {
            returnToPreviousInspection = true;
            previousType = currentInteractionType;
            previousChair = currentChairObject;
            previousAnchor = inspectionAnchorRotation;
            previousView = currentView;
            previousYaw = inspectionYaw;
            previousXRotation = xRotation;
        }

        currentView = targetPoint;
        OfficeView.IsActive = true;

        // The return pose is the pose at this moment, which for a nested view is the seat of the
        // view being left.
        returnPosition = transform.position;
        returnBodyRotation = transform.rotation;
        returnCameraRotation = playerCamera.localRotation;

        // The old computer is switched off before the new one is switched on, so only one takes
        // input.
        if (currentComputer != null)
        {
            currentComputer.SetInputActive(false);
            currentComputer = null;
        }

        if (targetPoint.linkedComputer != null)
        {
            currentComputer = targetPoint.linkedComputer;
            currentComputer.SetInputActive(true);
        }

        // Aktivace tlačítek 09.04.2026
        if (activeButtons != null)
        {
            // Switches off the previous view's buttons; null entries in the array are skipped.
            foreach(var b in activeButtons)
            {
                if(b != null) b.SetKeyboardInput(false);
            }
        }

        activeButtons = targetPoint.linkedButtons;

        if(activeButtons != null)
        {
            foreach(var b in activeButtons)
            {
                if (b != null) b.SetKeyboardInput(true);
            }
        }

        // With the controller off, the coroutine can set transform.position directly without the
        // controller getting in the way.
        isTransitioning = true;
        controller.enabled = false;

        // Crosshair se skryje pro pohledy typu UI, jinak zůstává viditelný
        if (crosshairObject != null)
        {
            if (targetPoint.interactionType == InteractionType.Screen_UI)
            {
                crosshairObject.SetActive(false);
            }
            else
            {
                crosshairObject.SetActive(true);
            }
        }

        currentInteractionType = targetPoint.interactionType;
        currentChairObject = targetPoint.objectToRotate;
        inspectionAnchorRotation = targetPoint.cameraTargetPosition.rotation;

        Vector3 startPos = transform.position;
        Quaternion startRotBody = transform.rotation;
        Quaternion startRotCam = playerCamera.localRotation;
        // Chair start rotation. It is identity when the view has no chair, and then the chair
        // lines below are skipped anyway.
        Quaternion startRotChair = currentChairObject != null ? currentChairObject.localRotation : Quaternion.identity;

        float elapsedTime = 0f;
        while (elapsedTime < transitionDuration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / transitionDuration;
            // SmoothStep eases t: at half the time it is 0.5, at a quarter it is 0.15625. Input
            // above 1 is clamped, so the last frame lands exactly on the target.
            t = Mathf.SmoothStep(0f, 1f, t);

            transform.position = Vector3.Lerp(startPos, targetPoint.cameraTargetPosition.position, t);
            transform.rotation = Quaternion.Slerp(startRotBody, inspectionAnchorRotation, t);
            if (currentChairObject != null) currentChairObject.localRotation = Quaternion.Slerp(startRotChair, Quaternion.identity, t);
            playerCamera.localRotation = Quaternion.Slerp(startRotCam, Quaternion.identity, t);
            yield return null;
        }

        // Sets the final pose exactly, which matters when transitionDuration is 0 or less and the
        // loop never ran.
        transform.position = targetPoint.cameraTargetPosition.position;
        transform.rotation = inspectionAnchorRotation;
        if (currentChairObject != null) currentChairObject.localRotation = Quaternion.identity;
        playerCamera.localRotation = Quaternion.identity;

        // Look angles restart at zero relative to the anchor, matching the identity camera
        // rotation just set.
        xRotation = 0f;
        inspectionYaw = 0f;

        mouseDeltaVelocity = Vector2.zero;
        currentMouseDelta = Vector2.zero;

        // Screen views free and show the cursor for clicking on the screen; other views keep it
        // locked.
        if (currentInteractionType == InteractionType.Screen_UI)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            if (HintManager.Instance != null)
                HintManager.Instance.ShowHint("<sprite=1> Use\n<sprite=2> Exit"); // v tomto scriptu speciální hint
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            if (HintManager.Instance != null)
                HintManager.Instance.ShowHint("<sprite=0> Interaction\n<sprite=1> Use\n<sprite=2> Exit");
                  
        }


        // Set last, with isTransitioning cleared after it, so look and input handling see the new
        // view only once the pose is final.
        isInspecting = true;
        isTransitioning = false;
    }

    /// <summary>
    /// Turns off the current computer and buttons, then eases back to the stored return pose. It
    /// then either restores the previous view's state (nested case) or turns walking back on. Pitch
    /// is recovered from the stored camera rotation so look carries on without a jump.
    /// </summary>
    IEnumerator TransitionBack()
    {
        if (HintManager.Instance != null) HintManager.Instance.HideHint();
        // Cleared first; it is set again below if the return lands in another view.
        OfficeView.IsActive = false;

        if (currentComputer != null)
        {
            currentComputer.SetInputActive(false);
            currentComputer = null;
        }

        isTransitioning = true;
        // The cursor is locked for the trip even if it ends in a screen view; the nested branch
        // frees it again.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        if (crosshairObject != null)
        {
            crosshairObject.SetActive(true);
        }

        Vector3 startPos = transform.position;
        Quaternion startRotBody = transform.rotation;
        Quaternion startRotCam = playerCamera.localRotation;

        // Vypnutí tlačitka 09.04.2026
        if (activeButtons != null)
        {
            foreach (var b in activeButtons)
            {
                if (b != null) b.SetKeyboardInput(false);
            }
            // Emptied here; the nested branch below fills it again from the previous view.
            activeButtons = null;
        }

        float elapsedTime = 0f;
        while (elapsedTime < transitionDuration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / transitionDuration;
            t = Mathf.SmoothStep(0f, 1f, t);

            transform.position = Vector3.Lerp(startPos, returnPosition, t);
            transform.rotation = Quaternion.Slerp(startRotBody, returnBodyRotation, t);
            playerCamera.localRotation = Quaternion.Slerp(startRotCam, returnCameraRotation, t);
            yield return null;
        }

        transform.position = returnPosition;
        transform.rotation = returnBodyRotation;
        playerCamera.localRotation = returnCameraRotation;
        float eulerX = returnCameraRotation.eulerAngles.x;
        // Converts Euler x from 0..360 to signed form: 350 becomes -10, so the ±85 clamp in
        // HandleMouseLook doesn't snap it to 85.
        xRotation = eulerX > 180 ? eulerX - 360f : eulerX;

        mouseDeltaVelocity = Vector2.zero;
        currentMouseDelta = Vector2.zero;

        if (returnToPreviousInspection)
        {
            isInspecting = true;
            // The controller stays off, because the player is seated again.
            controller.enabled = false;

            currentInteractionType = previousType;
            currentChairObject = previousChair;
            inspectionAnchorRotation = previousAnchor;
            currentView = previousView;
            OfficeView.IsActive = true;

            // Předchozí pohled znovu zapne svá tlačítka a PC
            activeButtons = previousView.linkedButtons;
            if (activeButtons != null)
            {
                foreach (var b in activeButtons)
                {
                    if (b != null) b.SetKeyboardInput(true);
                }
            }

            if (previousView.linkedComputer != null)
            {
                currentComputer = previousView.linkedComputer;
                currentComputer.SetInputActive(true);
            }

            // These match returnCameraRotation, which was saved at the same moment, so the next
            // look update goes on from the same angles.
            inspectionYaw = previousYaw;
            xRotation = previousXRotation;

            if (currentInteractionType == InteractionType.Screen_UI)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                if (crosshairObject != null) crosshairObject.SetActive(false);
                if (HintManager.Instance != null)
                    HintManager.Instance.ShowHint("<sprite=1> Use\n<sprite=2> Exit");
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                if (HintManager.Instance != null)
                    HintManager.Instance.ShowHint("<sprite=0> Interaction\n<sprite=1> Use\n<sprite=2> Exit");
            }

            // The walk pose becomes the return target, so the next exit from this restored view
            // goes back to where walking stopped.
            returnPosition = walkStartPosition;
            returnBodyRotation = walkStartBodyRotation;
            returnCameraRotation = walkStartCameraRotation;
            returnToPreviousInspection = false;
        }
        else
        {
            // Plain return to walking: the view and chair references are dropped and the
            // controller takes over movement again.
            isInspecting = false;
            currentChairObject = null;
            currentView = null;
            controller.enabled = true;
        }

        isTransitioning = false;
    }

    /// <summary>
    /// Runs only while the cursor is visible. It casts from the mouse through mainCamera up to 100
    /// units and swaps cursor textures when the hover result changes. Its list differs from
    /// HandleCrosshair's: for example, Moveable counts even while something is held, and views are
    /// compared by reference only.
    /// </summary>
    void HandleMouseCursorState()
    {
        bool isHoveringMouse = false;
        Ray ray = mainCamera.ScreenPointToRay(Mouse.current.position.ReadValue());

        if (Physics.Raycast(ray, out RaycastHit hit, 100f))
        {
            if (hit.collider.CompareTag("Moveable"))
            {
                isHoveringMouse = true;
            }
            else if (hit.collider.GetComponent<PhysicalButton>() != null)
            {
                isHoveringMouse = true;
            }
            else if (hit.collider.GetComponent<OfficeView>() != null)
            {
                OfficeView targetView = hit.collider.GetComponent<OfficeView>();

                if (currentView != targetView)
                {
                    isHoveringMouse = true;
                }
            }
            else if (hit.collider.GetComponentInParent<DraggableItem>() != null)
            {
                isHoveringMouse = true;
            }
            else if (hit.collider.GetComponentInParent<CapsuleLid>() != null)
            {
                isHoveringMouse = true;
            }
            else if (hit.collider.GetComponentInParent<TubeDoor>() != null)
            {
                isHoveringMouse = true;
            }
            else if (hit.collider.GetComponentInParent<MicrowaveDoor>() != null)
            {
                isHoveringMouse = true;
            }
            else if (hit.collider.GetComponentInParent<DiagonalSlider>() != null)
            {
                isHoveringMouse = true;
            }
            else if (hit.collider.GetComponentInParent<PaperInspector>() != null)
            {
                isHoveringMouse = true;
            }
        }

        if (isHoveringMouse != wasHoveringMouse)
        {
            // The hover cursor uses cursorHotspot, while the default cursor always uses a zero
            // hotspot.
            if (isHoveringMouse) Cursor.SetCursor(hoverCursor, cursorHotspot, CursorMode.Auto);
            else Cursor.SetCursor(defaultCursor, Vector2.zero, CursorMode.Auto);
            wasHoveringMouse = isHoveringMouse;
        }
    }

    /// <summary>
    /// Public way to seat the player at a view instantly, with no animation. The walk and return
    /// poses are set to the current pose, so the first exit animates back to where the player
    /// stood. It uses controller, so it must be called after Start has run.
    /// </summary>
    public void StartInChair(OfficeView targetPoint)
    {
        walkStartPosition = transform.position;
        walkStartBodyRotation = transform.rotation;
        walkStartCameraRotation = playerCamera.localRotation;

        returnPosition = transform.position;
        returnBodyRotation = transform.rotation;
        returnCameraRotation = playerCamera.localRotation;
        returnToPreviousInspection = false;

        currentView = targetPoint;
        OfficeView.IsActive = true;

        if (targetPoint.linkedComputer != null)
        {
            currentComputer = targetPoint.linkedComputer;
            currentComputer.SetInputActive(true);
        }

        activeButtons = targetPoint.linkedButtons;

        if (activeButtons != null)
        {
            foreach (var b in activeButtons)
            {
                if (b != null) b.SetKeyboardInput(true);
            }
        }

        // Off while seated, as in TransitionTo, so walking input can't move the body.
        controller.enabled = false;

        if (crosshairObject != null)
        {
            if (targetPoint.interactionType == InteractionType.Screen_UI)
            {
                crosshairObject.SetActive(false);
            }
            else
            {
                crosshairObject.SetActive(true);
            }
        }

        currentInteractionType = targetPoint.interactionType;
        currentChairObject = targetPoint.objectToRotate;
        inspectionAnchorRotation = targetPoint.cameraTargetPosition.rotation;

        // Snaps straight to the seat pose that TransitionTo would reach at its end.
        transform.position = targetPoint.cameraTargetPosition.position;
        transform.rotation = inspectionAnchorRotation;
        if (currentChairObject != null) currentChairObject.localRotation = Quaternion.identity;
        playerCamera.localRotation = Quaternion.identity;

        xRotation = 0f;
        inspectionYaw = 0f;

        mouseDeltaVelocity = Vector2.zero;
        currentMouseDelta = Vector2.zero;

        if (currentInteractionType == InteractionType.Screen_UI)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            if (HintManager.Instance != null)
                HintManager.Instance.ShowHint("<sprite=1> Use\n<sprite=2> Exit");
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            if (HintManager.Instance != null)
                HintManager.Instance.ShowHint("<sprite=0> Interaction\n<sprite=1> Use\n<sprite=2> Exit");
        }

        isInspecting = true;
        // For one second after seating, isTransitioning holds back look, the exit key and
        // crosshair updates.
        StartCoroutine(StartupLookDelay(1f));
    }

    /// <summary>
    /// Keeps isTransitioning set for delay seconds, then clears it.
    /// </summary>
    private IEnumerator StartupLookDelay(float delay)
    {
        isTransitioning = true;
        yield return new WaitForSeconds(delay);
        isTransitioning = false;
    }
}
