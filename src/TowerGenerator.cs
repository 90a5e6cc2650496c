/*
 * Supplies tower part prefabs to the level builder in packs of packSize, chosen uniformly at
 * random. Each pack gets a portal layout drawn from the current difficulty stage, which is
 * re-picked from the score on every OnScoreChange event. Callers take a part with GetPart and then
 * read that part's portal with GetPortal, and that order matters, because GetPortal reads the slot
 * GetPart last returned.
 */
using UnityEngine;

public class TowerGenerator : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    private DifficultyStage[] difficultyStages;

    [SerializeField]
    private int packSize = 3;

    [SerializeField]
    private GameObject[] towerPartPrefabs;

    [SerializeField]
    private GameObject tutorialTowerPart;

    [SerializeField]
    private GameObject levelFinishPart;

    private float[] towerPartWeights;
    private TowerPartPack partPack;
    private int score;

    private DifficultyStage currentDifficultyStage;

    private void Awake()
    {
        NotificationManager.Subscribe(this, "OnScoreChange");
        UpdateDifficulty();
    }

    private void OnScoreChange(int newScore)
    {
        score = newScore;
        UpdateDifficulty();
    }

    /// <summary>
    /// Expects stages sorted by ascending startingFromScore. Example: stages start at 0, 10 and 25.
    /// A score of 12 picks stage 1, while a score of 30, or any score below the first start, falls
    /// through to the last stage.
    /// </summary>
    private void UpdateDifficulty()
    {
        for (var i = 0; i < difficultyStages.Length - 1; i++)
            if (score >= difficultyStages[i].startingFromScore)
                if (score < difficultyStages[i + 1].startingFromScore)
                {
                    currentDifficultyStage = difficultyStages[i];
                    return;
                }

        if (difficultyStages.Length > 0)
            currentDifficultyStage = difficultyStages[difficultyStages.Length - 1];
    }

    public GameObject GetFinishPartPrefab()
    {
        return levelFinishPart;
    }

    /// <summary>
    /// When the pack is missing or used up, GetNextPart yields null, so a new pack is drawn and its
    /// first part returned. The check uses UnityEngine.Object's bool conversion.
    /// </summary>
    public GameObject GetPart(bool tutorial = false)
    {
        if (tutorial)
            return tutorialTowerPart;
        GameObject result = null;
        if (partPack != null)
            result = partPack.GetNextPart();
        if (partPack == null || !result)
            CreatePack();
        return !result ? partPack.GetNextPart() : result;
    }

    private GameObject GetRandomPart()
    {
        var partSelector = Random.Range(0, towerPartPrefabs.Length);
        return towerPartPrefabs[partSelector];
    }

    public PortalPosition GetPortal()
    {
        return partPack.GetPortalPosition();
    }

    private void CreatePack()
    {
        if (partPack == null)
        {
            partPack = new TowerPartPack();
            partPack.InitPack(packSize);
        }

        partPack.ResetIterator();

        for (var i = 0; i < packSize; i++)
            partPack.SetAt(i, GetRandomPart());

        partPack.SetPortalPosition(GetRandomPortalPosition());
    }

    private PortalPosition GetRandomPortalPosition()
    {
        // A score of 0 picks one of two layouts, the enum values 2 and 3, since the integer
        // Random.Range excludes its maximum.
        if (score == 0)
            return (PortalPosition) Random.Range(2, 4);

        var result = PortalPosition.Unset;

        // Roulette selection over the stage's probabilities. Example: with [0.5, 0.3, 0.2] and a
        // draw of 0.65, the running sums are 0.5 and then 0.8, so index 1 is chosen. If the
        // probabilities sum below the draw, the result stays Unset.
        var currentWeight = Random.Range(0.0f, 1.0f);
        var accumulator = 0f;

        for (var i = 0; i < currentDifficultyStage.probabilities.Length; i++)
        {
            accumulator += currentDifficultyStage.probabilities[i];
            if (currentWeight < accumulator)
            {
                result = (PortalPosition) i;
                break;
            }
        }

        return result;
    }

    private void ResetPartWeights()
    {
        // Example: 4 weights each become 0.25.
        var initWeight = 1f / towerPartWeights.Length;
        for (var i = 0; i < towerPartWeights.Length; i++)
            towerPartWeights[i] = initWeight;
    }
}
