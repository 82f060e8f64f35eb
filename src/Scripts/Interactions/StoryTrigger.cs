using UnityEngine;

public class StoryTrigger : MonoBehaviour
{
    [Tooltip("Přetáhni sem robota ze scény")]
    public RobotGuide robotNPC;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (robotNPC != null)
            {
                robotNPC.StartStorySequence();
            }

            // TADY SE TRIGGER SMAŽE SÁM - UKLIDÍ SI PO SOBĚ
            Destroy(gameObject);
        }
    }
}
