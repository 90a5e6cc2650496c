/*
 * Runs a portal's visual lifecycle: a one-time countdown that fills the ring shader's fill amount,
 * or an immediate fade, and both end by destroying the portal. StartTimer launches the RunTimer
 * coroutine at most once per instance, and FadePortal fades at once. Both fade the second and
 * third child sprites and tween the particle material's tint to clear. Awake must run first,
 * because both paths use the shader property IDs it caches.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class PortalController : MonoBehaviour
{
    [SerializeField]
    private bool persistent;

    /// <summary>
    /// Shader property IDs are resolved once here, so the per-frame SetFloat calls in RunTimer skip
    /// string lookups.
    /// </summary>
    private int fillAmountMatProp;
    private int particleTintColorMatProp;
    /// <summary>
    /// Set on the first accepted StartTimer call and never cleared, so each portal counts down at
    /// most once.
    /// </summary>
    private bool timerStarted;

    private void Awake()
    {
        fillAmountMatProp = Shader.PropertyToID("_FillAmount");
        particleTintColorMatProp = Shader.PropertyToID("_TintColor");
    }

    public void StartTimer(float duration)
    {
        // A portal counts down once; entering the activator again starts no second timer.
        if (persistent || timerStarted)
            return;

        timerStarted = true;
        StartCoroutine(RunTimer(duration));
    }


    /// <summary>
    /// The ring fills in step with the two sprite fades. With a duration of 2 at 60 fps, the fill
    /// climbs by about 1/120 per frame.
    /// </summary>
    private IEnumerator RunTimer(float duration)
    {
        var particle = GetComponentInChildren<ParticleSystem>();
        var particleMat = particle.GetComponent<Renderer>().material;
        var ringRenderer = GetComponent<Renderer>();

        // The list from GetComponentsInChildren includes this object's own SpriteRenderer first,
        // so indices 1 and 2 are child sprites. The ring itself is faded separately at the end.
        GetComponentsInChildren<SpriteRenderer>()[1].DOFade(0, duration).SetEase(Ease.OutCubic);
        GetComponentsInChildren<SpriteRenderer>()[2].DOFade(0, duration).SetEase(Ease.OutCubic);

        ringRenderer.material.SetFloat(fillAmountMatProp, 0);
        var i = 0f;
        while (i < duration)
        {
            ringRenderer.material.SetFloat(fillAmountMatProp, i / duration);
            i += Time.deltaTime;
            yield return null;
        }

        // Snaps the fill to exactly 1, because the loop exits on the frame before i reaches
        // duration and its last value is below 1.
        ringRenderer.material.SetFloat(fillAmountMatProp, 1);
        // Disables the collider before the closing fade, so the portal stops registering contacts
        // while it disappears.
        GetComponent<Collider2D>().enabled = false;

        DOTween.To(() => particleMat.GetColor(particleTintColorMatProp), f => particleMat.SetColor(particleTintColorMatProp, f), Color.clear,
            0.4f).SetEase(Ease.OutCubic);
        (ringRenderer as SpriteRenderer).DOFade(0, 0.5f).SetEase(Ease.InCubic).onComplete = () => Destroy(gameObject);
    }
    
    /// <summary>
    /// Fades everything within 0.4 s and destroys the portal. It does not depend on timerStarted,
    /// so it can run whether or not a countdown is active.
    /// </summary>
    public void FadePortal()
    {
        GetComponentsInChildren<SpriteRenderer>()[1].DOFade(0, 0.4f).SetEase(Ease.OutCubic);
        GetComponentsInChildren<SpriteRenderer>()[2].DOFade(0, 0.4f).SetEase(Ease.OutCubic);

        GetComponent<SpriteRenderer>().DOFade(0, 0.4f).SetEase(Ease.OutCubic).OnComplete(() => Destroy(gameObject));

        var particleMat = GetComponentInChildren<ParticleSystemRenderer>().material;
        DOTween.To(() => particleMat.GetColor(particleTintColorMatProp), t => particleMat.SetColor(particleTintColorMatProp, t), Color.clear, 0.4f).
            SetEase(Ease.OutCubic);
    }
}
