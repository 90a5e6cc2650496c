/*
 * Runs a step-by-step tutorial over the child 2D colliders. Each step, after an optional delay
 * that pauses the hexagon, it shows the pointer hand and makes one target destroyable, then waits
 * until that target is destroyed. Finally every non-portal collider becomes destroyable.
 * SetHexagon must be called before any pause or unpause call.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class TutorialPart : MonoBehaviour
{
    private const string DestroyableTagName = "Destroyable";
    private const string UntaggedTagName = "Untagged";
    private const string PortalTagName = "Portal";
    [SerializeField] private Transform pointerHand;
    /// <summary>
    /// Its length sets the step count, so the target and delay arrays need at least as many
    /// entries.
    /// </summary>
    [SerializeField] private Transform[] fingerPositions;
    [SerializeField] private Collider2D[] targetColliders;
    [SerializeField] private float[] delaysBeforePause;
    private Collider2D[] allColliders;
    private int StepCount => fingerPositions.Length;
    private HexagonController hexagon;
    private int currentStep = -1;

    private void Start()
    {
        allColliders = transform.GetComponentsInChildren<Collider2D>();
        SetAllCollidersActive(false);
        StartCoroutine(StartTutorial());
    }

    public void SetHexagon(HexagonController hexagon)
    {
        this.hexagon = hexagon;
    }

    private void SetAllCollidersActive(bool state)
    {
        for (var i = 0; i < allColliders.Length; i++)
        {
            // Null entries are skipped, and portal colliders keep their tag.
            if(allColliders[i] != null && allColliders[i].tag != PortalTagName)
                allColliders[i].tag = state ? DestroyableTagName : UntaggedTagName;
        }
    }

    private bool NextStep()
    {
        // Starting from -1, the first call selects step 0. With three positions, steps 0 to 2 run
        // and the fourth call returns false.
        if (++currentStep >= StepCount)
            return false;
        
        pointerHand.gameObject.SetActive(false);
        return true;
    }

    private IEnumerator StartTutorial()
    {
        while (NextStep())
        {
            Coroutine delayCoroutine = StartCoroutine(PauseAfter(delaysBeforePause[currentStep]));
            yield return new WaitUntil(() => targetColliders[currentStep] == null);
            // This stops a timer that is still pending, so it cannot pause the hexagon after its
            // step has ended.
            if(delayCoroutine != null)
                StopCoroutine(delayCoroutine);
            hexagon.PauseHexagon(false);
        }

        pointerHand.gameObject.SetActive(false);
        SetAllCollidersActive(true);
    }
    
    private IEnumerator PauseAfter(float time)
    {
        // A negative delay skips both the wait and the pause, so the hand appears at once.
        if (time >= 0)
        {
            yield return new WaitForSeconds(time);
            hexagon.PauseHexagon(true);
        }
        
        pointerHand.localPosition = fingerPositions[currentStep].localPosition;
        pointerHand.gameObject.SetActive(true);
        targetColliders[currentStep].tag = DestroyableTagName;
    }
}
