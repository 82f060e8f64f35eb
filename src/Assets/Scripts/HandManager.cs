/*
 * Keeps one shared instance, destroying any later copy, and passes a pose number to its Animator's
 * PoseID integer.
 */
using UnityEngine;

public class HandManager : MonoBehaviour
{
    public static HandManager Instance;
    private Animator animator;

    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);

        animator = GetComponent<Animator>();
    }

    public void SetPose(int poseID)
    {
        if (animator != null)
        {
            animator.SetInteger("PoseID", poseID);
        }
    }
}
