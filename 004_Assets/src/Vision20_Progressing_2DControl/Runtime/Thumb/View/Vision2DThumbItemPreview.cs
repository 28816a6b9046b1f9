/*
 * Shows a single floating thumbnail near a position supplied by an IThumbDriver, used through the
 * static SetOn and SetOff. setOn takes the driver's texture and position at once. While the object
 * is active, FixedUpdate polls the driver, hides the preview when the driver stops driving, and
 * refreshes texture and position only for dynamic textures. Hiding deactivates the GameObject, so
 * polling stops until setOn shows it again.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Convinent to use.You can give it some function , function will check it and hide it if do not meet the conditions.
/// </summary>
public class Vision2DThumbItemPreview:MonoUISingleton<Vision2DThumbItemPreview>
{
    RectTransform rect;

    private IThumbDriver driver;
    [SerializeField]
    RawImage thumbImg;

    public static void SetOn(IThumbDriver driver)
    {
        // Goes through the singleton without a null check, so an instance must already exist.
        singleton.setOn(driver);
    }

    public static void SetOff()
    {
        singleton?.setOff();
    }

    protected void Start()
    {

        rect = transform as RectTransform;
        // The preview starts hidden; only UpdateTexture with a non-null texture reactivates it.
        this.gameObject.SetActive(false);
        setOff();

    }

    private void FixedUpdate()
    {
        if (driver == null || !driver.OnDrive())
        {
            setOff();
            return;
        }
        if (driver.dynamicTexture)
        {
            UpdateTexture(driver.getTexture());
            UpdatePosition(driver.position);
        }
    }
    private void UpdatePosition(Vector2 position)
    {
        // Shifts the preview down and left by 50 units and keeps y at least 60. For example, (300,
        // 80) becomes (250, 30), and then (250, 60).
        position -= new Vector2(50, 50);
        if (position.y < 60)
        {
            position.y = 60;
        }
        this.transform.position = position;
    }
    public void setOn(IThumbDriver driver)
    {
        this.driver =  driver;
        if (driver == null)
        {
            setOff();
            return;
        }
        UpdateTexture(driver.getTexture());
        UpdatePosition(driver.position);
    }

    void UpdateTexture(Texture texture)
    {
        // A missing texture hides the preview instead of showing an empty image.
        if (texture == null)
        {
            setOff();
            return;
        }
        // Resets the tint to white so the texture is drawn with its own colours.
        thumbImg.color = Color.white;
        thumbImg.texture = texture;
        this.gameObject.SetActive(true);
    }

    public void setOff()
    {
        thumbImg.texture = null;
        this.gameObject.SetActive(false);
    }

}
