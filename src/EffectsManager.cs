/*
 * Plays visual feedback with DOTween: particle bursts at a block's particle points, a rising and
 * fading score popup, and a reused tap sprite. Awake must run before DoTapEffect, because it
 * creates the single tap sprite that every tap recycles. Each burst and each popup is a new child
 * of this transform, destroyed by a timer or when its tween completes.
 */
using UnityEngine;
using DG.Tweening;

public class EffectsManager : MonoBehaviour
{
    [SerializeField][Header("Particles")]
    private GameObject[] particlePrefabs = null;

    [SerializeField][Header("Tap Effect")]
    private GameObject tapEffectPrefab = null;
    [SerializeField]
    private Ease tapEffectEasing = Ease.Unset;
    [SerializeField]
    [Range(0f, 1f)]
    private float tapEffectDuration = 0.25f;
    [SerializeField]
    [Range(0f, 10f)]
    private float tapEffectScale = 2;

    [SerializeField][Header("Score Effect")]
    private GameObject[] scorePlusPrefabs = null;
    [SerializeField]
    private Ease scoreEffectEasing = Ease.Unset;
    [SerializeField]
    private Ease scoreEffectFadeEasing = Ease.Unset;
    [SerializeField]
    [Range(0f, 2f)]
    private float scoreEffectDuration = 1f;
    [SerializeField]
    [Range(0f, 5f)]
    private float scoreEffectMagnitude = 1f;

    private SpriteRenderer tapObject = null;

    private void Awake()
    {
        tapObject = Instantiate(tapEffectPrefab, transform).GetComponent<SpriteRenderer>();
        tapObject.gameObject.SetActive(false);
    }

    private GameObject RandomParticlePrefab => particlePrefabs[Random.Range(0, particlePrefabs.Length)];

    private GameObject GetParticle()
    {
        return Instantiate(RandomParticlePrefab, transform);
    }

    private void SpawnParticle(Vector3 position, Color col, Color secondCol)
    {
        ParticleSystem particleSystem = GetParticle().GetComponent<ParticleSystem>();
        // Index 0 is the root system itself, because GetComponentsInChildren includes the object
        // it is called on, so the prefab needs at least one child ParticleSystem.
        ParticleSystem childPS = particleSystem.GetComponentsInChildren<ParticleSystem>()[1];

        ParticleSystem.MainModule mainMod = particleSystem.main;
        ParticleSystem.MainModule childMainMod = childPS.main;

        // Root particles start with a random colour between secondCol and col.
        ParticleSystem.MinMaxGradient particleColors = mainMod.startColor;
        particleColors.colorMax = col;
        particleColors.colorMin = secondCol;
        mainMod.startColor = particleColors;

        // The child layer uses col at half alpha for both gradient ends; for example, alpha 1
        // becomes 0.5.
        col.a = col.a / 2;
        particleColors.colorMin = col;
        particleColors.colorMax = col;
        childMainMod.startColor = particleColors;

        particleSystem.transform.position = position;
        // The object is removed once the system's duration in seconds has passed since this call.
        Destroy(particleSystem.gameObject, particleSystem.main.duration);
    }

    public void SpawnScorePlus(Vector3 position, int number)
    {
        // number picks prefab number-1, so a popup for 1 uses the first prefab; number must be
        // from 1 to the array length.
        Transform plusScoreTransform = Instantiate(scorePlusPrefabs[number-1] , position, Quaternion.identity, transform).transform;
        SpriteRenderer plusRender = plusScoreTransform.GetComponent<SpriteRenderer>();
        plusRender.DOFade(0f, scoreEffectDuration).SetEase(scoreEffectFadeEasing);
        // The fade and the rise share scoreEffectDuration, and the object is destroyed when the
        // rise completes.
        plusScoreTransform
            .DOMoveY(position.y+scoreEffectMagnitude, scoreEffectDuration)
            .SetEase(scoreEffectEasing)
            .OnComplete(() => Destroy(plusScoreTransform.gameObject));
    }

    public void DoTapEffect(Vector3 position)
    {
        // Killing running tweens lets a new tap restart the effect instead of competing with the
        // previous fade and scale.
        tapObject.DOKill();
        tapObject.transform.DOKill();
        tapObject.transform.position = position;
        tapObject.transform.localScale = Vector3.one;
        // Alpha is set back to 1 because the previous fade left it at or near 0.
        tapObject.color = new Color(tapObject.color.r, tapObject.color.g, tapObject.color.b, 1);
        tapObject.gameObject.SetActive(true);
        tapObject.DOFade(0f, tapEffectDuration)
            .SetEase(tapEffectEasing);
        tapObject.transform
            .DOScale(tapEffectScale, tapEffectDuration)
            .SetEase(tapEffectEasing)
            .OnComplete(() => tapObject.gameObject.SetActive(false));
    }

    public void BurstParticles(BlockData blockData,Color color,Color secondColor)
    {
        // One particle system is spawned per point, each converted from block-local to world
        // space.
        for (int i = 0; i < blockData.particlePoints.Length; i++)
        {
            Vector3 position = blockData.transform.TransformPoint(blockData.particlePoints[i]);
            SpawnParticle(position, color, secondColor);
        }
    }
}
