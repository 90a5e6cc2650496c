/*
 * Gives each portal this object enters a timer length, chosen by the latest score received through
 * OnScoreChange.
 */
using UnityEngine;

public class PortalActivator : MonoBehaviour
{
    [SerializeField] private float[] scoreRanges;
    [SerializeField] private float[] timerDurations;

    private int score;

    private void Awake()
    {
        NotificationManager.Subscribe(this, "OnScoreChange");
    }

    private void OnScoreChange(int score)
    {
        this.score = score;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Portal"))
        {
            collision.GetComponent<PortalController>().StartTimer(GetTimerDuration());
        }
    }

    private float GetTimerDuration()
    {
        // scoreRanges holds lower bounds that pair with timerDurations. With ranges 0, 10 and 20,
        // a score of 15 picks the second duration. Scores below the first bound, or at or above
        // the last, fall through to the final duration.
        for (int i = 0; i < scoreRanges.Length - 1; i++)
        {
            if (score >= scoreRanges[i] && score < scoreRanges[i + 1])
            {
                return timerDurations[i];
            }
        }

        return timerDurations[timerDurations.Length - 1];
    }
}
