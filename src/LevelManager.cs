/*
 * Tracks the current level number and stores it in PlayerPrefs under "LevelNumber", starting at 1.
 * It refreshes every level label and advances when the OnLevelComplete notification arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour
{
    private static readonly string LEVEL_TEXT_FORMAT = "关卡 {0}";

    public int LevelNumber { get; private set; }

    [SerializeField] private Text[] levelNumberTexts;
    [SerializeField] private Text levelBarText;

    private void Awake()
    {
        // NotificationManager calls OnLevelComplete by method name, so this private method must
        // keep that name.
        NotificationManager.Subscribe(this, "OnLevelComplete");

        LevelNumber = PlayerPrefs.GetInt("LevelNumber", 1);
        UpdateLevelTexts();
    }

    private void OnLevelComplete()
    {
        LevelNumber++;
        PlayerPrefs.SetInt("LevelNumber", LevelNumber);
        UpdateLevelTexts();
    }

    private void UpdateLevelTexts()
    {
        for (int i = 0; i < levelNumberTexts.Length; i++)
        {
            levelNumberTexts[i].text = LevelNumber.ToString();
        }

        levelBarText.text = string.Format(LEVEL_TEXT_FORMAT, LevelNumber);
    }

    public int GetLevelLength()
    {
        if (LevelNumber < 2)
        {
            return 7;
        }
        else if (LevelNumber < 5)
        {
            // Levels 2, 3 and 4 give 10, 13 and 16.
            return 7 + (LevelNumber - 1) * 3;
        }
        else
        {
            // Random.Range with int arguments excludes the maximum, so this returns 7 to 25.
            return 5 + Random.Range(2, 21);
        }
    }
}
