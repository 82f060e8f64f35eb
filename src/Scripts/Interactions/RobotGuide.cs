/*
 * Drives a guide robot through a scripted sequence: it speaks an intro, walks to a spot, hands
 * over a quest item, waits for the player to take it, leads the way to a final room and speaks a
 * last line once the player is near. StoryRoutine runs these steps in order. Meanwhile Update
 * plays the movement sound, turns the robot toward the player while it stands still and animates
 * the mouth whenever isTalking is set. The coroutines set that flag, and short timer coroutines
 * clear it when each clip ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using UnityEngine.Events;

[RequireComponent(typeof(NavMeshAgent))]
public class RobotGuide : MonoBehaviour
{
    [Header("Události (Příběh)")]
    public UnityEvent onShowScissorsHint;

    [Header("Komponenty")]
    private NavMeshAgent agent;
    public AudioSource voiceAudioSource;  
    public AudioSource movementAudioSource; 

    [Header("Hráč (Pro otáčení hlavy)")]
    public Transform player; 
    
    [Header("Animace Obličeje")]
    public Transform mouthTransform; 
    public float lookSpeed = 5f;     
    public float mouthMaxScaleY = 1.5f; 
    public float mouthSpeed = 15f;

    [Header("Hlasové Linky (AudioClips)")]
    public AudioClip line1_Intro;
    public AudioClip line2_GiveItem;
    public AudioClip line3_FollowMe;
    public AudioClip line4_Final;

    [Header("Titulky k hláskám")]
    [TextArea] public string subtitle1_Intro;
    [TextArea] public string subtitle2_GiveItem;
    
    [Header("Rozdělený 3. titulek")]
    [TextArea] public string subtitle3_Part1; 
    [TextArea] public string subtitle3_Part2; 

    [Header("Rozdělený Finální titulek a lokace")]
    [TextArea] public string subtitle4_Part1; 
    [TextArea] public string subtitle4_Part2; 

    [Header("Příběhové věci a Cíle")]
    public GameObject questItemToGive;  
    public Transform itemDestination;   
    public Transform finalDestinationRoom;

    [Tooltip("Jak blízko musí hráč přijít ve finální místnosti, aby robot promluvil?")]
    public float activationDistance = 3.5f;

    private bool sequenceStarted = false;
    private bool isTalking = false; 
    private Vector3 originalItemPos;
    private Vector3 originalMouthScale;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();

        if (player == null && Camera.main != null)
            player = Camera.main.transform;

        // The item stays hidden until the give-item line.
        if (questItemToGive != null)
        {
            originalItemPos = questItemToGive.transform.position;
            questItemToGive.SetActive(false); 
        }

        if (mouthTransform != null)
        {
            originalMouthScale = mouthTransform.localScale;
        }
    }

    void Update()
    {
        // Moving means a speed above 0.1 units per second (0.01 squared); this flag alone decides
        // the movement sound and whether the robot turns to the player.
        bool isMoving = agent.velocity.sqrMagnitude > 0.01f;

        if (movementAudioSource != null)
        {
            if (isMoving && !movementAudioSource.isPlaying)
                movementAudioSource.Play();
            else if (!isMoving && movementAudioSource.isPlaying)
                movementAudioSource.Stop();
        }

        if (!isMoving && player != null)
        {
            Vector3 direction = (player.position - transform.position).normalized;
            // Flattening keeps the robot upright and turns it only around Y; if the player is
            // straight above, the vector becomes zero and no turn is made.
            direction.y = 0; 

            if (direction != Vector3.zero)
            {
                Quaternion lookRotation = Quaternion.LookRotation(direction);
                transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * lookSpeed);
            }
        }

        if (mouthTransform != null)
        {
            if (isTalking)
            {
                // The sine is mapped to 0..1, so with mouthSpeed 15 the mouth opens and closes
                // between its rest height and mouthMaxScaleY about every 0.42 s.
                float wave = (Mathf.Sin(Time.time * mouthSpeed) + 1f) / 2f;
                float newScaleY = Mathf.Lerp(originalMouthScale.y, mouthMaxScaleY, wave);
                mouthTransform.localScale = new Vector3(originalMouthScale.x, newScaleY, originalMouthScale.z);
            }
            else
            {
                mouthTransform.localScale = originalMouthScale;
            }
        }
    }

    public void StartStorySequence()
    {
        // StartCoroutine runs StoryRoutine up to its first yield at once, so sequenceStarted is
        // set before this returns and a second call is ignored.
        if (!sequenceStarted)
            StartCoroutine(StoryRoutine());
    }

    IEnumerator StoryRoutine()
    {
        sequenceStarted = true;

        if (line1_Intro != null)
        {
            isTalking = true;
            voiceAudioSource.PlayOneShot(line1_Intro); 
            
            if (SubtitleManager.Instance != null)
                SubtitleManager.Instance.ShowSubtitle(subtitle1_Intro, line1_Intro.length);
                
            yield return new WaitForSeconds(line1_Intro.length);
            isTalking = false;
            yield return new WaitForSeconds(0.2f); 
        }

        if (itemDestination != null)
        {
            // The next line waits until the path is computed and the agent is within its stopping
            // distance.
            agent.SetDestination(itemDestination.position);
            while (agent.pathPending || agent.remainingDistance > agent.stoppingDistance) yield return null;
            yield return new WaitForSeconds(1.0f); 
        }

        if (line2_GiveItem != null)
        {
            isTalking = true;
            voiceAudioSource.PlayOneShot(line2_GiveItem); 
            if (SubtitleManager.Instance != null)
                SubtitleManager.Instance.ShowSubtitle(subtitle2_GiveItem, line2_GiveItem.length); 
                
            if (questItemToGive != null)
            {
                questItemToGive.SetActive(true);
                // The position is read again when the item appears, so the check below measures
                // from that spot.
                originalItemPos = questItemToGive.transform.position; 
            }

            onShowScissorsHint?.Invoke();

            yield return new WaitForSeconds(line2_GiveItem.length);
            isTalking = false; 
        }

        if (questItemToGive != null)
        {
            // The loop ends when the item is destroyed, deactivated or moved 0.5 units or more
            // from where it appeared.
            while (questItemToGive != null && questItemToGive.activeInHierarchy && Vector3.Distance(questItemToGive.transform.position, originalItemPos) < 0.5f)
            {
                yield return null;
            }
            yield return new WaitForSeconds(1.0f);
        }

        float waitBeforeFinalLine = 0f;

        if (line3_FollowMe != null)
        {
            isTalking = true;
            voiceAudioSource.PlayOneShot(line3_FollowMe); 
            
            // The third line is not awaited: its subtitles and mouth timer run in parallel while
            // the robot starts walking.
            StartCoroutine(ShowSplitSubtitles(subtitle3_Part1, subtitle3_Part2, line3_FollowMe.length));
            StartCoroutine(StopTalkingAfter(line3_FollowMe.length));

            // This is an absolute deadline: a 4 s clip started at Time.time 100 gives 105. With no
            // third line it stays 0 and the later wait is skipped.
            waitBeforeFinalLine = Time.time + line3_FollowMe.length + 1.0f;
        }

        if (finalDestinationRoom != null)
        {
            agent.SetDestination(finalDestinationRoom.position);
            while (agent.pathPending || agent.remainingDistance > agent.stoppingDistance) yield return null;
        }

        if (player != null)
        {
            // Waits with no time limit until the player comes within activationDistance.
            while (Vector3.Distance(transform.position, player.position) > activationDistance)
            {
                yield return null; 
            }
        }

        // Pojistka - počká, dokud nedohraje 3. hláška
        while (Time.time < waitBeforeFinalLine)
        {
            yield return null;
        }

        if (line4_Final != null)
        {
            isTalking = true;
            voiceAudioSource.PlayOneShot(line4_Final); 

            StartCoroutine(ShowSplitSubtitles(subtitle4_Part1, subtitle4_Part2, line4_Final.length));
            StartCoroutine(StopTalkingAfter(line4_Final.length));
        }
    }

    IEnumerator ShowSplitSubtitles(string part1, string part2, float totalDuration)
    {
        // Each part gets half the clip, so a 6 s line shows part one for 3 s and then part two for
        // 3 s.
        float halfTime = totalDuration / 2f;

        if (SubtitleManager.Instance != null)
            SubtitleManager.Instance.ShowSubtitle(part1, halfTime);

        yield return new WaitForSeconds(halfTime);

        if (SubtitleManager.Instance != null)
            SubtitleManager.Instance.ShowSubtitle(part2, halfTime);
    }

    IEnumerator StopTalkingAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The next Update puts the mouth back to its rest scale.
        isTalking = false;
    }
}
