/*
 * Acts as one row in the editor's logo list and owns the CustomLogoEdit that shows the same logo
 * on the canvas. Selection lives in that edit; the row forwards clicks to it and mirrors its state
 * in an indicator image on each physics step. SetItem must run before isSelected is set or Flush
 * is called, because SetItem creates or rebinds the edit. Prepare and Recycle pass on to the edit,
 * so pooled rows reuse it.
 */
using CalraRio.Unity;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class CustomLogoHierarchy : MonoBehaviour, IRecyclable , IPointerClickHandler
{
    public string FileName { get; private set; } = string.Empty;
    public CustomLogo reference { get; private set; }

    [SerializeField]
    private Image CurrentSelected;

    [SerializeField]
    private RawImage image;

    private CustomLogoEdit userEdit;
    public bool isSelected
    {
        get => userEdit != null && userEdit.isSelected;
        set
        {
            if (value)
                userEdit.Select();
            else
                userEdit.Deselect();
            
        }
    }

    void FixedUpdate()
    {
        UpdateSelectInfo();
    }

    private void UpdateSelectInfo()
    {
        // The indicator is toggled only when it differs from the selection state.
        if (CurrentSelected.gameObject.activeInHierarchy != isSelected)
            CurrentSelected.gameObject.SetActive(isSelected);
    }

    public void SetItem(CustomLogo logo)
    {
        this.reference = logo;

        TryCreateBindObject();
        TryDisplayLogoImage();
    }

    private void TryDisplayLogoImage()
    {
        CustomLogoSystemEditor.Current.GetTextureAsync(reference.logoData, t =>
        {
            image.texture = t;
        });

    }

    /// <summary>
    /// The first call creates and binds a new edit through the panel; a recycled row rebinds its
    /// existing edit instead.
    /// </summary>
    private void TryCreateBindObject()
    {
        if (!userEdit)
        {
            userEdit = EditorPanel<UserCustomLogoPanel>.instance.CreateNewEdit(this);
        }
        else
        {
            userEdit.SetBind(this);
        }
    }

    /// <summary>
    /// Stays empty for logos added from an image, which then get a new file name when saved.
    /// </summary>
    internal void SetReferenceFile(string fullName)
    {
        FileName = fullName;
    }

    public void Prepare()
    {
        gameObject.SetActive(true);
        if (userEdit)
            userEdit.Prepare();

    }

    public void Recycle()
    {
        gameObject.SetActive(false);
        image.texture = null;
        if (userEdit)
            userEdit.Recycle();
    }

    internal void Flush()
    {
        userEdit.Flush();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        isSelected = true;
    }
}
