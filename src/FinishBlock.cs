using UnityEngine;
using DG.Tweening;

/// <summary>
/// Used on the last block, it handles visual changes.
/// </summary>
public class FinishBlock : MonoBehaviour
{
    SpriteRenderer nextText;
    bool levelComplete;

    void Awake()
    {
        // Expects the first child to carry a SpriteRenderer.
        nextText = transform.GetChild(0).GetComponent<SpriteRenderer>();
        nextText.gameObject.SetActive(false);

        NotificationManager.Subscribe(this, "OnLevelComplete");
    }
    
    void OnLevelComplete()
    {
        nextText.gameObject.SetActive(true);
        // Alpha starts at zero, so the label fades from invisible to opaque over half a second.
        nextText.color = new Color(nextText.color.r, nextText.color.g, nextText.color.b, 0);
        nextText.DOFade(1, 0.5f);
        gameObject.layer = LayerMask.NameToLayer("Destroyable");
        gameObject.tag = "Destroyable";
        levelComplete = true;
    }

    void OnDestroy()
    {
        NotificationManager.Unsubscribe(this, "OnLevelComplete");

        // Removing this block after its level was completed triggers OnNextButton; a cleanup before
        // that, as on a replay, does not.
        if (levelComplete)
            NotificationManager.FireEvent("OnNextButton", null);
    }
}
