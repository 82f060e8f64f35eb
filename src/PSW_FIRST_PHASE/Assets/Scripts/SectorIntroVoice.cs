/*
 * Plays the intro voice after delayBeforeStart and steps through ten subtitle lines paced by fixed
 * waits, then publishes completion through static fields. Each wait is half a second longer than
 * its line's display time, so the lines follow one another in order. The final line has no wait,
 * and the finish flag is set as soon as that line is shown. The statics are shared by every
 * instance.
 */
using UnityEngine;
using System.Collections;

public class SectorIntroVoice : MonoBehaviour
{
    [Header("Nastavení")]
    public float delayBeforeStart = 2.0f;

    [Header("Zvuk")]
    public AudioSource voiceAudioSource;

    /// <summary>
    /// -1 means the intro has not finished; once it has, this holds Time.time at completion. With
    /// the default 2 s delay the waits add up to 32.9 s, so the value is about Start time plus
    /// 32.9.
    /// </summary>
    public static float TimeWhenIntroFinished = -1f;
    public static bool IntroFinished = false;

    void Start()
    {
        StartCoroutine(PlayIntroSequence());
    }

    private IEnumerator PlayIntroSequence()
    {
        // 1. Počkáme předdefinovanou dobu
        yield return new WaitForSeconds(delayBeforeStart);

        if (voiceAudioSource != null)
        {
            voiceAudioSource.Play();
        }

        // 1. ŘÁDEK
        SubtitleManager.Instance.ShowSubtitle("Hello there, welcome to the shift.", 2.5f);
        // SubtitleRoutine adds a 0.3 s fade in and a 0.3 s fade out around each duration, so with
        // the default fadeDuration this line takes 3.1 s. The next ShowSubtitle call therefore
        // cuts its fade-out short.
        yield return new WaitForSeconds(3.0f); // 2.5s + 0.5s pauza

        // 2. ŘÁDEK
        SubtitleManager.Instance.ShowSubtitle("Everyone here at Rebloom Corporation is just delighted to have you working with us today.", 5.0f);
        yield return new WaitForSeconds(5.5f); // 5.0s + 0.5s pauza

        // 3. ŘÁDEK
        SubtitleManager.Instance.ShowSubtitle("I'll be your advisor, basically keeping an eye on things and helping you out.", 4.1f);
        yield return new WaitForSeconds(4.6f); // 4.1s + 0.5s pauza

        // 4. ŘÁDEK
        SubtitleManager.Instance.ShowSubtitle("Let's get straight to your first job.", 1.3f);
        yield return new WaitForSeconds(1.8f); // 1.3s + 0.5s pauza

        // 5. ŘÁDEK
        SubtitleManager.Instance.ShowSubtitle("I'm sending a printout to your terminal with the procedure.", 2.5f);
        yield return new WaitForSeconds(3.0f); // 2.5s + 0.5s pauza

        // 6. ŘÁDEK
        SubtitleManager.Instance.ShowSubtitle("Grab it, you definitely won't miss it.", 2.0f);
        yield return new WaitForSeconds(2.5f); // 2.0s + 0.5s pauza

        // 7. ŘÁDEK
        SubtitleManager.Instance.ShowSubtitle("Also, we always try to make the workspace as pleasant as possible", 3.0f);
        yield return new WaitForSeconds(3.5f); // 3.0s + 0.5s pauza

        // 8. ŘÁDEK
        SubtitleManager.Instance.ShowSubtitle("so I'm turning on the music for you.", 3.0f);
        yield return new WaitForSeconds(3.5f); // 3.0s + 0.5s pauza

        // 9. ŘÁDEK
        SubtitleManager.Instance.ShowSubtitle("Feel free to shut it off if it messes with your focus.", 3.0f);
        yield return new WaitForSeconds(3.5f); // 3.0s + 0.5s pauza

        // 10. ŘÁDEK
        SubtitleManager.Instance.ShowSubtitle("Good luck out there. I'll be in touch.", 3.0f);

        IntroFinished = true;
        TimeWhenIntroFinished = Time.time;
        Debug.Log("Intro finished at: " + TimeWhenIntroFinished);
    }
}
