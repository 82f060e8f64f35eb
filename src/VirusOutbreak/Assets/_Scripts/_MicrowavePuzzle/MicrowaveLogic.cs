/*
 * Lights the microwave and starts the linked computer quiz once the door is shut and a virus sits
 * in the socket. Each frame, Update re-reads both conditions. When both hold, it schedules
 * StartQuizRoutine, which waits startDelay seconds before passing the virus's VirusData to the
 * computer. If either condition breaks, the light goes off, a running quiz is reset to standby,
 * and a pending start is cancelled.
 */
using UnityEngine;
using System.Collections;

public class MicrowaveLogic : MonoBehaviour
{
    [Header("Komponenty")]
    public Transform doorTransform;
    public Light interiorLight;
    public Transform microwaveSocket;

    [Header("Nastavení")]
    public float closedAngleY = -180f;
    public float angleTolerance = 20f;
    public float startDelay = 1f;

    [Header("Napojení na PC")]
    public ComputerQuiz connectedComputer;

    private bool quizIsRunning = false;
    /// <summary>
    /// Non-null only while the start delay is counting down, which stops Update from launching a
    /// new coroutine every frame.
    /// </summary>
    private Coroutine pendingStartTimer;

    void Update()
    {
        bool doorClosed = CheckIfDoorIsClosed();
        bool virusInside = CheckForVirus();

        if (doorClosed && virusInside)
        {
            interiorLight.enabled = true;

            if (!quizIsRunning && pendingStartTimer == null && connectedComputer != null)
            {
                VirusData virus = microwaveSocket.GetComponentInChildren<VirusData>();

                if (virus != null)
                {
                    pendingStartTimer = StartCoroutine(StartQuizRoutine(virus));
                }
            }
        }
        else
        {
            interiorLight.enabled = false;

            if (quizIsRunning && connectedComputer != null)
            {
                connectedComputer.ResetToStandby();
                quizIsRunning = false;
            }

            // Opening the door or removing the virus during the delay cancels the start, so the
            // quiz never begins.
            if (pendingStartTimer != null)
            {
                StopCoroutine(pendingStartTimer);
                pendingStartTimer = null;
            }
        }
    }

    IEnumerator StartQuizRoutine(VirusData data)
    {
        yield return new WaitForSeconds(startDelay);

        if (connectedComputer != null)
        {
            connectedComputer.StartQuiz(data);
            quizIsRunning = true;
        }
        
        // Clearing the handle lets a later close of the door schedule a fresh start.
        pendingStartTimer = null; 
    }

    bool CheckIfDoorIsClosed()
    {
        Quaternion targetClosedRotation = Quaternion.Euler(0, closedAngleY, 0);
        // With closedAngleY -180 and tolerance 20, a door at local Y -165 is 15 degrees away and
        // counts as closed, while one at -150 is 30 degrees away and counts as open.
        return Quaternion.Angle(doorTransform.localRotation, targetClosedRotation) < angleTolerance;
    }

    bool CheckForVirus()
    {
        // An empty socket returns early without searching for components.
        if (microwaveSocket.childCount == 0) return false;
        return microwaveSocket.GetComponentInChildren<VirusData>() != null;
    }
}
