/*
 * Shows one skin in the skin picker: its preview, how far its unlock has progressed, and a "new"
 * badge. SkinManager calls InitCell with the skin's index, then updates the cell through
 * SetSkinStatus and SetNew.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinCellView : MonoBehaviour
{
    [SerializeField]
    public Transform checkMarkTransform;

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Image skinFaceImage;
    
    [SerializeField]
    private Button selectButton;
    [SerializeField]
    private Image newSign;
    
    /// <summary>
    /// Stays -1 until InitCell assigns the cell's skin index.
    /// </summary>
    public int skinId = -1;

    public void InitCell(SkinManager skinManager, SkinData skin, int skinId)
    {
        Debug.Log("SkinCellView_InitCell================");
        backgroundImage.sprite = skin.previewSprite;

        skinFaceImage.sprite = skin.previewSprite;
        // The face image's fill amount shows unlock progress from 0 to 1; a locked skin at 60%
        // shows 0.6 of the face.
        skinFaceImage.fillAmount = skin.GetUnlockedProgress();

        // The lambda captures the skinId argument, so a click always selects this cell's skin.
        selectButton.onClick.AddListener(() => skinManager.SelectSkin(skinId));
        // Reads the "Skin_{id}_new" flag that SkinManager.SetNewState writes.
        SetNew(PlayerPrefs.GetInt(string.Format("Skin_{0}_new", skinId), 0) > 0);
        this.skinId = skinId;
    }

    public void SetSkinStatus(float progress)
    {
        Debug.Log("SkinCellView_SetSkinStatus================");
        skinFaceImage.fillAmount = progress;
    }

    public void SetNew(bool state)
    {
        Debug.Log("SkinCellView_SetNew================");
        newSign.gameObject.SetActive(state);
    }
}
