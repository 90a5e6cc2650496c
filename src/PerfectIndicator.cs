/*
 * Drives two mirrored bars at the top corners of the camera view that grow with a perfect-streak
 * percentage. Their positions and maximum width come from the camera and are recomputed when
 * OnCameraRectChanged arrives. OnPerfectStateUpdate animates the bars with DOTween, and OnPerfect
 * arms a timed shrink that starts when the current fill finishes. Game over and level complete
 * both shrink the bars to zero.
 */
using DG.Tweening;
using UnityEngine;

public class PerfectIndicator : MonoBehaviour
{
    [SerializeField] private Transform leftPart;
    [SerializeField] private Transform rightPart;

    [SerializeField] private Transform portalReleaseTransform;

    [SerializeField] private AnimationCurve horizontalScaleCurve;
    [SerializeField] private AnimationCurve verticalScaleCurve;

    private Camera cam;

    private float cameraWidth;
    private float maxIndicatorWidth;

    // 冷却计时(Duration)
    private float coolDownDuration;

    // Dotween 序列
    private Tween fillTween;

    private bool isPerfect;

    private void Awake()
    {
        // 按标签拿到主摄像机
        cam = Camera.main;

        AdaptIndicator();

        // 注册相关事件
        NotificationManager.Subscribe(this, "OnPerfectStateUpdate");
        NotificationManager.Subscribe(this, "OnGameOver");
        NotificationManager.Subscribe(this, "OnLevelComplete");
        NotificationManager.Subscribe(this, "OnPerfect");
        NotificationManager.Subscribe(this, "OnCameraRectChanged");
    }

    private void Start()
    {
    }

    private void OnCameraRectChanged()
    {
        AdaptIndicator();
    }

    private void AdaptIndicator()
    {
        // This is the full visible width in world units, because orthographic size is half the
        // height; size 5 at aspect 0.5 gives 5.
        cameraWidth = cam.orthographicSize * cam.aspect * 2;

        Vector3 scaledPortalLocPosition = new Vector3(cameraWidth / 2, cam.orthographicSize, rightPart.localPosition.z);

        rightPart.localPosition = scaledPortalLocPosition;
        leftPart.localPosition = new Vector3(-scaledPortalLocPosition.x, scaledPortalLocPosition.y, scaledPortalLocPosition.z);

        // Each bar may cover half of the width the portal releaser leaves free; a width of 5 and a
        // releaser X scale of 1 give 2.
        maxIndicatorWidth = (cameraWidth - portalReleaseTransform.localScale.x) / 2;
    }

    // 执行动画
    private void Fill(float percent, float transitionDuration)
    {
        percent = Mathf.Clamp01(percent);

        float f = 0;

        if (fillTween != null)
        {
            // Kill(true) completes the previous fill first, so its final scale and completion
            // callback still apply before the new fill starts.
            fillTween.Kill(true);
        }

        leftPart.DOKill(true);
        rightPart.DOKill(true);

        // The Y scale is captured once the earlier tweens are completed, not mid-curve, so the
        // vertical curve multiplies a fixed base each frame.
        float scaleY = leftPart.localScale.y;

        // This tweens s from 0 to 1 and rebuilds both scales from s at each step; f is read only
        // as the start value. With percent 0.5, a maximum width of 2 and curves ending at 1, the
        // bars end at X scale 1.
        fillTween = DOTween.To(() => f, s =>
        {
            leftPart.localScale = new Vector3(percent * maxIndicatorWidth * horizontalScaleCurve.Evaluate(s), scaleY * verticalScaleCurve.Evaluate(s), leftPart.localScale.z);
            rightPart.localScale = new Vector3(percent * maxIndicatorWidth * horizontalScaleCurve.Evaluate(s), scaleY * verticalScaleCurve.Evaluate(s), rightPart.localScale.z);
        }, 1, transitionDuration).OnComplete(delegate
        {
            // OnPerfect must set the flag before this fill ends; the completion of the left bar's
            // shrink then clears it.
            if (isPerfect)
            {
                leftPart.DOScaleX(0, coolDownDuration).OnComplete(delegate
                {
                    isPerfect = false;
                }).SetEase(Ease.Linear);

                rightPart.DOScaleX(0, coolDownDuration).SetEase(Ease.Linear);
            }

        });
    }

    private void Reset()
    {
        if (fillTween != null)
        {
            fillTween.Kill(true);
        }

        // The tweens are killed without being completed, so the bars shrink from wherever they
        // currently are.
        leftPart.DOKill();
        rightPart.DOKill();

        leftPart.DOScaleX(0, 0.25f);
        rightPart.DOScaleX(0, 0.25f);

        isPerfect = false;
    }

    private void OnPerfectStateUpdate(float perfectPercent)
    {
        Fill(perfectPercent, 0.25f);
    }

    private void OnPerfect(float cooldown)
    {
        isPerfect = true;
        coolDownDuration = cooldown;
    }

    private void OnGameOver()
    {
        Reset();
    }

    private void OnLevelComplete()
    {
        Reset();
    }
}
