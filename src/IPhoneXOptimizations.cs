/*
 * Adapts the scene layout once at startup for screens whose width is at most half their height.
 * When the camera passes that test, Awake sets a shared static flag, resizes the orthographic
 * view, and rewrites positions, scales and a grid cell size from values set in the Inspector;
 * otherwise nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An example script showing different visual tweaks for iPhone X screen compensation. 
/// </summary>
public class IPhoneXOptimizations : MonoBehaviour
{
    [SerializeField] private Camera cam;
    [SerializeField] private float cameraSize;

    [Header("Waves")]
    [SerializeField] private Transform bottomWavesTransform;
    [SerializeField] private float bottomWavesPosY;
    [SerializeField] private Transform topWavesTransform;
    [SerializeField] private float topWavesPosY;

    [Header("Skin Scroller")]
    [SerializeField] private GridLayoutGroup skinSelectionGrid;
    [SerializeField] private float skinSelectionCellSize;

    [Header("Perfect Indicator and Portal Releaser")]
    [SerializeField] private float portalReleaserHeight;
    [SerializeField] private Transform[] portalReleaserTransforms;
    [SerializeField] private Transform[] portalReleaserAdditionals;

    [Header("Dead zone")]
    [SerializeField] private Transform deadZoneTransform;

    public static bool isiPhoneX;

    private void Awake()
    {
        // Aspect is width over height, so 0.5 or less means the screen is at least twice as tall
        // as it is wide; a 1080 by 2160 screen gives exactly 0.5 and takes this branch.
        if (cam.aspect <= 0.5)
        {
            print("Tall device!");
            isiPhoneX = true;

            // This is set first because the dead zone step at the end reads the new orthographic
            // size.
            cam.orthographicSize = cameraSize;

            bottomWavesTransform.localPosition = new Vector3(bottomWavesTransform.localPosition.x, bottomWavesPosY, bottomWavesTransform.localPosition.z);
            topWavesTransform.localPosition = new Vector3(topWavesTransform.localPosition.x, topWavesPosY, topWavesTransform.localPosition.z);

            skinSelectionGrid.cellSize = new Vector2(skinSelectionCellSize, skinSelectionCellSize);

            for (int i = 0; i < portalReleaserTransforms.Length; i++)
            {
                // Only the Y scale changes; X and Z keep their current values.
                portalReleaserTransforms[i].localScale = new Vector3(portalReleaserTransforms[i].localScale.x, portalReleaserHeight, portalReleaserTransforms[i].localScale.z);
            }

            for (int i = 0; i < portalReleaserAdditionals.Length; i++)
            {
                // Each additional object moves down by half the new height, so a height of 2
                // lowers it by 1 local unit.
                portalReleaserAdditionals[i].localPosition = new Vector3(portalReleaserAdditionals[i].localPosition.x, portalReleaserAdditionals[i].localPosition.y - (portalReleaserHeight / 2), portalReleaserAdditionals[i].localPosition.z);
            }

            // The negative orthographic size is the distance from the view's centre to its bottom
            // edge, so the dead zone sits that far below its parent's origin.
            deadZoneTransform.localPosition = new Vector3(deadZoneTransform.localPosition.x, -cam.orthographicSize, deadZoneTransform.localPosition.z);
        }
    }
}
