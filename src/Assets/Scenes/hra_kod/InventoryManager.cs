/*
 * Drives a two-slot inventory bar: pick-up and remove calls set which 3D object each slot holds,
 * pick its icon, and start per-slot coroutines that fly a slot in with a bounce or shrink it out.
 * Those coroutines raise isBigAnimating or isSmallAnimating while they run. Update then eases each
 * visible, idle slot's scale toward bigTargetScale or smallTargetScale, which SwitchToSlot sets.
 * The rest positions must be cached in Start before any AnimateSlot call, because every animation
 * lands on them. Slot 1 is the small slot and slot 2 the big one, and activeSlot decides which
 * slot a main pick-up fills.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference; Awake keeps the first instance, and any later copy destroys its own
    /// GameObject.
    /// </summary>
    public static InventoryManager instance;

    [Header("Plynulé zvětšování (Scale)")]
    public Vector3 activeScale = new Vector3(1.1f, 1.1f, 1f);
    public Vector3 inactiveScale = new Vector3(0.85f, 0.85f, 1f);
    /// <summary>
    /// Used as a per-frame lerp factor: at 60 fps, 12 × (1/60) = 0.2, so each frame closes 20% of
    /// the remaining gap to the target scale.
    /// </summary>
    public float scaleSpeed = 12f; 

    [Header("Slot 2 (Nůžky / Krabice)")]
    public RectTransform bigSlotRect;
    public CanvasGroup bigSlotCanvasGroup;
    public Image bigSlotIcon;

    [Header("Slot 1 (List / Gekon / Nápověda)")]
    public RectTransform smallSlotRect;
    public CanvasGroup smallSlotCanvasGroup;
    public Image smallSlotIcon;

    [Header("Nastavení Animace (Přílet)")]
    public float animationDuration = 0.3f;
    public Vector2 startOffset = new Vector2(0f, -100f);
    public Vector3 appearScale = new Vector3(1.4f, 1.4f, 1f);

    [Header("Audio")]
    public AudioSource uiAudioSource;
    public AudioClip pickUpSound; 
    public AudioClip clearSound; 

    [HideInInspector] public int activeSlot = 2; 
    
    private Coroutine bigSlotCoroutine;
    private Coroutine smallSlotCoroutine;
    private Vector2 bigSlotStartPos;
    private Vector2 smallSlotStartPos;

    private Vector3 bigTargetScale;
    private Vector3 smallTargetScale;
    private bool isBigAnimating = false;
    private bool isSmallAnimating = false;

    /// <summary>
    /// The 3D objects held by each slot. RemoveItem matches against them by reference, and
    /// SwitchToSlot shows or hides them.
    /// </summary>
    private GameObject slot1Obj = null;
    private GameObject slot2Obj = null;
    /// <summary>
    /// Kept so slot 1 can fall back to the faded hint when its own item is removed while slot 2 is
    /// still held.
    /// </summary>
    private Sprite storedHintIcon = null; 

    void Awake()
    {
        if (instance == null) instance = this;
        else Destroy(gameObject);
    }

    void Start()
    {
        // Each slot's anchored position at startup is its rest position, and both fly-in and
        // fly-out end there.
        if (bigSlotRect != null) bigSlotStartPos = bigSlotRect.anchoredPosition;
        if (smallSlotRect != null) smallSlotStartPos = smallSlotRect.anchoredPosition;

        bigTargetScale = inactiveScale;
        smallTargetScale = inactiveScale;

        ForceHideSlot(bigSlotCanvasGroup);
        ForceHideSlot(smallSlotCanvasGroup);

        // VYPNEME OBJEKTY ÚPLNĚ, ABY SE JIM ANIMÁTOR NEMĚŘIL V SCALE!
        if (bigSlotRect != null) bigSlotRect.gameObject.SetActive(false);
        if (smallSlotRect != null) smallSlotRect.gameObject.SetActive(false);
    }

    void Update()
    {
        // Skipped while a slot coroutine runs, so this easing and the coroutine never write
        // localScale in the same frame. Alpha 0 means the slot is hidden and should stay at scale
        // zero.
        if (!isBigAnimating && bigSlotCanvasGroup.alpha > 0f)
        {
            bigSlotRect.localScale = Vector3.Lerp(bigSlotRect.localScale, bigTargetScale, Time.deltaTime * scaleSpeed);
        }

        if (!isSmallAnimating && smallSlotCanvasGroup.alpha > 0f)
        {
            smallSlotRect.localScale = Vector3.Lerp(smallSlotRect.localScale, smallTargetScale, Time.deltaTime * scaleSpeed);
        }

        // The keys only switch to a slot that is currently visible.
        if (Input.GetKeyDown(KeyCode.Alpha1) && smallSlotCanvasGroup.alpha > 0f)
        {
            SwitchToSlot(1);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2) && bigSlotCanvasGroup.alpha > 0f)
        {
            SwitchToSlot(2);
        }
    }

    public void SwitchToSlot(int slotNumber)
    {
        // A number other than 1 or 2 only changes activeSlot and leaves the scales and 3D objects
        // as they are.
        activeSlot = slotNumber;

        if (slotNumber == 1)
        {
            smallTargetScale = activeScale;
            bigTargetScale = inactiveScale;
            // Zobrazení 3D modelů ručně
            if (slot1Obj != null) slot1Obj.SetActive(true);
            if (slot2Obj != null) slot2Obj.SetActive(false);
        }
        else if (slotNumber == 2)
        {
            bigTargetScale = activeScale;
            smallTargetScale = inactiveScale;
            if (slot2Obj != null) slot2Obj.SetActive(true);
            if (slot1Obj != null) slot1Obj.SetActive(false);
        }
    }

    public bool IsHoldingAnything()
    {
        if (activeSlot == 1) return slot1Obj != null;
        return slot2Obj != null;
    }

    public void PickUpMainItem(string itemName, Sprite mainIcon, Sprite hintIcon, GameObject obj3D)
    {
        if (uiAudioSource != null && pickUpSound != null) uiAudioSource.PlayOneShot(pickUpSound);

        // With slot 1 active, the item goes into the small slot and slot 2 is left as it is.
        // Otherwise the item always lands in the big slot, which becomes active.
        if (activeSlot == 1)
        {
            slot1Obj = obj3D;
            smallSlotIcon.sprite = mainIcon;
            smallSlotIcon.color = Color.white;
            
            smallTargetScale = activeScale; 
            AnimateSlot(smallSlotRect, smallSlotCanvasGroup, ref smallSlotCoroutine, true, smallSlotStartPos, activeScale);
        }
        else 
        {
            slot2Obj = obj3D;
            bigSlotIcon.sprite = mainIcon;
            SwitchToSlot(2); 
            AnimateSlot(bigSlotRect, bigSlotCanvasGroup, ref bigSlotCoroutine, true, bigSlotStartPos, activeScale);

            // The hint is shown faded at alpha 0.5 in the small slot and grows only to
            // inactiveScale. No object is assigned to slot1Obj, so IsHoldingAnything still reports
            // false for slot 1.
            if (hintIcon != null)
            {
                storedHintIcon = hintIcon;
                smallSlotIcon.sprite = hintIcon;
                smallSlotIcon.color = new Color(1f, 1f, 1f, 0.5f); 
                // Cíl = jen inactiveScale (0.85), nehledáme activeScale (1.1)
                AnimateSlot(smallSlotRect, smallSlotCanvasGroup, ref smallSlotCoroutine, true, smallSlotStartPos, inactiveScale); 
            }
        }
    }

    public void PickUpFriendItem(Sprite actualFriendIcon, GameObject obj3D)
    {
        // Always fills slot 1 without changing activeSlot, so the friend item stays in the
        // background until the player presses 1.
        slot1Obj = obj3D;
        if (uiAudioSource != null && pickUpSound != null) uiAudioSource.PlayOneShot(pickUpSound);
        smallSlotIcon.sprite = actualFriendIcon;
        smallSlotIcon.color = Color.white; 
        // Gekon je v úschovně, takže rovnou inactiveScale
        AnimateSlot(smallSlotRect, smallSlotCanvasGroup, ref smallSlotCoroutine, true, smallSlotStartPos, inactiveScale);
    }

    public void RemoveItem(GameObject obj3D)
    {
        // The comparison is by reference, so a null argument matches this branch whenever slot 1
        // is empty. An object held by neither slot changes nothing.
        if (obj3D == slot1Obj)
        {
            slot1Obj = null;
            // The small slot stays visible only when slot 2 is held and it has a hint to show
            // again. Otherwise it shrinks out.
            if (slot2Obj != null && storedHintIcon != null) 
            {
                smallSlotIcon.sprite = storedHintIcon;
                smallSlotIcon.color = new Color(1f, 1f, 1f, 0.5f); 
                if (uiAudioSource != null && clearSound != null) uiAudioSource.PlayOneShot(clearSound);
            }
            else
            {
                AnimateSlot(smallSlotRect, smallSlotCanvasGroup, ref smallSlotCoroutine, false, smallSlotStartPos, Vector3.zero);
            }

            if (slot2Obj != null) SwitchToSlot(2); 
        }
        else if (obj3D == slot2Obj)
        {
            slot2Obj = null;
            storedHintIcon = null; 
            if (uiAudioSource != null && clearSound != null) uiAudioSource.PlayOneShot(clearSound);
            AnimateSlot(bigSlotRect, bigSlotCanvasGroup, ref bigSlotCoroutine, false, bigSlotStartPos, Vector3.zero); 
            
            // If slot 1 still holds something, it becomes active. If not, the whole bar hides and
            // the default active slot goes back to 2.
            if (slot1Obj != null) SwitchToSlot(1);
            else
            {
                AnimateSlot(smallSlotRect, smallSlotCanvasGroup, ref smallSlotCoroutine, false, smallSlotStartPos, Vector3.zero);
                activeSlot = 2; 
            }
        }
    }

    public void ClearInventory()
    {
        slot1Obj = null;
        slot2Obj = null;
        storedHintIcon = null;
        activeSlot = 2; 
        
        if (uiAudioSource != null && clearSound != null) uiAudioSource.PlayOneShot(clearSound);

        AnimateSlot(bigSlotRect, bigSlotCanvasGroup, ref bigSlotCoroutine, false, bigSlotStartPos, Vector3.zero);
        AnimateSlot(smallSlotRect, smallSlotCanvasGroup, ref smallSlotCoroutine, false, smallSlotStartPos, Vector3.zero);
    }

    private void ForceHideSlot(CanvasGroup cg)
    {
        if (cg != null)
        {
            cg.alpha = 0;
            cg.blocksRaycasts = false;
            cg.interactable = false;
        }
    }

    private void AnimateSlot(RectTransform slot, CanvasGroup cg, ref Coroutine activeCoroutine, bool appear, Vector2 targetPos, Vector3 targetScale)
    {
        if (slot == null || cg == null) return;
        // Stops the slot's running animation first, so two coroutines never drive the same
        // RectTransform. The ref parameter keeps the new handle in the matching field.
        if (activeCoroutine != null) StopCoroutine(activeCoroutine);
        activeCoroutine = StartCoroutine(AnimateSlotRoutine(slot, cg, appear, targetPos, targetScale));
    }

    IEnumerator AnimateSlotRoutine(RectTransform slot, CanvasGroup cg, bool appear, Vector2 finalPos, Vector3 targetScale)
    {
        bool isBig = slot == bigSlotRect;
        if (isBig) isBigAnimating = true;
        else isSmallAnimating = true;

        float time = 0f;
        Vector3 startScale = appear ? Vector3.zero : slot.localScale;
        float startAlpha = appear ? 0f : cg.alpha;
        float endAlpha = appear ? 1f : 0f;

        if (appear)
        {
            slot.gameObject.SetActive(true); // Aktivace PŘED změnou scale
            slot.anchoredPosition = finalPos + startOffset; 
            slot.localScale = Vector3.zero; 
            cg.alpha = 0f;
        }

        while (time < 1f)
        {
            // time is normalized progress: with animationDuration 0.3, the loop runs for about 0.3
            // seconds. The last frame can push time slightly past 1.
            time += Time.deltaTime / animationDuration;
            float step = appear ? BounceEaseOut(time) : time;

            if (appear)
            {
                slot.anchoredPosition = Vector2.LerpUnclamped(finalPos + startOffset, finalPos, step);
                float scaleStep = time; 
                // Scale uses linear time in two halves. For example, with appearScale 1.4 and
                // targetScale 1.1, time 0.25 gives 0.7, time 0.5 gives 1.4, and time 0.75 gives
                // 1.25.
                if (scaleStep < 0.5f)
                {
                    slot.localScale = Vector3.LerpUnclamped(Vector3.zero, appearScale, scaleStep * 2f);
                }
                else
                {
                    slot.localScale = Vector3.LerpUnclamped(appearScale, targetScale, (scaleStep - 0.5f) * 2f);
                }
            }
            else
            {
                slot.localScale = Vector3.Lerp(startScale, Vector3.zero, step);
            }

            cg.alpha = Mathf.Lerp(startAlpha, endAlpha, step);
            yield return null;
        }

        // Snaps to the exact end state, because the last step may overshoot 1. Hiding also ends
        // here, and the object is deactivated only after its scale reaches zero.
        slot.anchoredPosition = finalPos;
        cg.alpha = endAlpha; 
        
        if (appear) 
        {
            slot.localScale = targetScale; 
        }
        else
        {
            slot.localScale = Vector3.zero;
            slot.gameObject.SetActive(false); // Deaktivace až PO dokončení scale na 0!
        }

        if (isBig) isBigAnimating = false;
        else isSmallAnimating = false;
    }

    private float BounceEaseOut(float x)
    {
        float n1 = 7.5625f;
        float d1 = 2.75f;
        // The four parabolas split at 1/2.75, 2/2.75 and 2.5/2.75. Each x -= shifts x before the
        // second factor reads it, so the term is squared. For example, x = 0.5 gives 7.5625 ×
        // 0.0455² + 0.75 ≈ 0.7656, and x = 1 gives 1.
        if (x < 1 / d1) return n1 * x * x;
        else if (x < 2 / d1) return n1 * (x -= 1.5f / d1) * x + 0.75f;
        else if (x < 2.5f / d1) return n1 * (x -= 2.25f / d1) * x + 0.9375f;
        else return n1 * (x -= 2.625f / d1) * x + 0.984375f;
    }
}
