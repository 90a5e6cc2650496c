/*
 * Turns pointer presses and drags over a row of star cells into a 1–5 style rating. It forwards
 * only a top rating to UIManager when OK is pressed. Each child of this object is a star cell, and
 * each cell's first child is the filled star image, hidden in Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RateUsStarsController : MonoBehaviour,  IDragHandler, IPointerDownHandler
{
    private RectTransform[] stars;
    private int chosenRate;
    private UIManager uiManager;

    private void Awake()
    {
        uiManager = FindObjectOfType<UIManager>();
        stars = new RectTransform[transform.childCount];
        for (var i = 0; i < transform.childCount; i++)
        {
            // Assumes each child has its own child holding a RectTransform; stars[i] belongs to
            // cell i.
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

    /// <summary>
    /// Example: the pointer is inside the third cell, so chosenRate becomes 3 and stars 0 to 2 are
    /// shown. The hit test uses Input.mousePosition against each cell's rect size.
    /// </summary>
    private void StarClick()
    {
        // The pointer picks the star cell it is on; that star and every star before it are shown.
        for (var i = 0; i < stars.Length; i++)
        {
            var cell = (RectTransform)transform.GetChild(i);
            if (Mathf.Abs(Input.mousePosition.x - cell.position.x) > cell.rect.width / 2 ||
                Mathf.Abs(Input.mousePosition.y - cell.position.y) > cell.rect.height / 2)
                continue;

            chosenRate = i + 1;
            for (var j = 0; j < stars.Length; j++)
                stars[j].gameObject.SetActive(j <= i);
        }
    }

    /// <summary>
    /// Any rating below 5, including 0 when no star was touched, does nothing here.
    /// </summary>
    public void OnOkButton()
    {
        if (chosenRate == 5)
            uiManager.OnRateUsDialogYes();
    }
}
