using UnityEngine;
using System.Collections;

public class TubeDoor : MonoBehaviour
{
    [Header("Nastavení Rotace")]
    public Vector3 openRotation = new Vector3(0f, 90f, 0f);
    public float speed = 5f;

    // Čte PneumaticTube (bezpečnostní pojistka)
    public bool IsOpen { get; private set; }

    private Quaternion closedRotation;
    private Coroutine moveCoroutine;

    void Start()
    {
        closedRotation = transform.localRotation;
    }

    public void ToggleDoor()
    {
        IsOpen = !IsOpen;

        Quaternion targetRot = IsOpen ? closedRotation * Quaternion.Euler(openRotation) : closedRotation;

        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
        moveCoroutine = StartCoroutine(RotateDoor(targetRot));
    }

    IEnumerator RotateDoor(Quaternion targetRot)
    {
        float t = 0;
        Quaternion startRot = transform.localRotation;

        while (t < 1f)
        {
            t += Time.deltaTime * speed;
            transform.localRotation = Quaternion.Lerp(startRot, targetRot, t);
            yield return null;
        }

        transform.localRotation = targetRot;
    }
}
