using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Star rating dialog; only a five-star choice leads on to the yes action.
/// </summary>
public class RateUsStarsController : MonoBehaviour,  IDragHandler, IPointerDownHandler
{
    private RectTransform[] stars;
    private int chosenRate;
    private UIManager uiManager;

    private void Awake()
    {
        uiManager = FindObjectOfType<UIManager>();
        // Each child holds the star graphic as its first child; all stars start hidden.
        stars = new RectTransform[transform.childCount];
        for (var i = 0; i < transform.childCount; i++)
        {
            stars[i] = transform.GetChild(i).GetChild(0).GetComponent<RectTransform>();
            stars[i].gameObject.SetActive(false);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        StarClick();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        StarClick();
    }

    private void StarClick()
    {
    }

    public void OnOkButton()
    {
        // Any rating under 5, including the unset 0, closes nothing here.
        if (chosenRate == 5)
            uiManager.OnRateUsDialogYes();
    }
}
