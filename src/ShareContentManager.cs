/*
 * Captures the current screen and either shares it or saves it, depending on platform. On Android
 * and iPhone, a logo is added to the assigned canvas and the rendered frame is written as a PNG to
 * the temporary cache. NativeShare then sends the file with the caller's text, and the logo is
 * removed shortly after. On Windows the capture goes to a folder under the user's Pictures, and a
 * banner tells the player where to look. Other platforms do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShareContentManager : MonoBehaviour
{
    [SerializeField] private Transform canvas;
    [SerializeField] private float widthLogo;
    [SerializeField] private float heigthLogo;
    [SerializeField] private float posXLogo;
    [SerializeField] private float posYLogo;

    [SerializeField] private bool isMiniGame = true;

    public void ClickShare(string myTextToPublish)
    {
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            StartCoroutine(TakeScreenShot(myTextToPublish));
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            StartCoroutine(TakeAScreenShotPC());
        }
    }

    IEnumerator TakeScreenShot(string textDescription)
    {
        GameObject tmpLogo;

        tmpLogo = LogoImage();
        // Waiting for the end of the frame means the logo added just before is drawn, so
        // ReadPixels captures a fully rendered screen that includes it.
        yield return new WaitForEndOfFrame();
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height,
       TextureFormat.RGB24, false);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();
        byte[] dataToSave = screenTexture.EncodeToPNG();
        // The file name is fixed, so each share overwrites the previous image.
        string destination = System.IO.Path.Combine(Application.temporaryCachePath, "shared img.png");

        System.IO.File.WriteAllBytes(destination, dataToSave);
        // Texture2D memory is not released by garbage collection alone, so the texture is
        // destroyed once it has been encoded.
        Destroy(screenTexture);
        NativeShare share = new NativeShare();
        share.AddFile(destination)
            .SetSubject("My ames")
            .SetText(textDescription).Share();

        // The logo stays on screen for 0.3 s after the share call and is then destroyed.
        yield return new WaitForSeconds(0.3f);
        Destroy(tmpLogo);
    }

    IEnumerator TakeAScreenShotPC()
    {
        yield return new WaitForEndOfFrame();
        string rutaImg = System.Environment.GetFolderPath(System.
            Environment.SpecialFolder.MyPictures);
        // Path.Combine with a single argument returns it as is, so these paths are built by plain
        // concatenation with "/".
        if (!System.IO.Directory.Exists(System.IO.Path.
            Combine(rutaImg) + "/Imagenes Ulumina"))
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.
                Combine(rutaImg) + "/Imagenes Ulumina");
        }
        string carpetaImg = System.IO.Path.Combine(rutaImg +
            "/Imagenes Ulumina");
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height,
            TextureFormat.RGB24, false);
        screenTexture.ReadPixels(new Rect(0, 0,
            Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();
        byte[] dataToSave = screenTexture.EncodeToPNG();
        // Each file name carries a timestamp to the second, so captures taken in different seconds
        // get different files.
        System.IO.File.WriteAllBytes(carpetaImg + "/Ulumina ScreenShots" + System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + " .png", dataToSave);
        yield return new WaitForSeconds(0.3f);

        // Outside mini-games the banner uses the Little type with two extra true flags; inside
        // mini-games only the message and pose are passed.
        if(!isMiniGame)
            Banner._Instance.ShowMessage("Debes dirigirte a la carpeta Imagenes/Imagenes Ulumina en esta encontrarás las imagenes que quieras compartir",TypePose.instruction1, BannerType.Little, true, true);
        else
            Banner._Instance.ShowMessage("Debes dirigirte a la carpeta Imagenes/Imagenes Ulumina en esta encontrarás las imagenes que quieras compartir", TypePose.instruction1);
    }

    /// <summary>
    /// The overlay is anchored and pivoted at the canvas's bottom-right corner, so posXLogo and
    /// posYLogo offset it from that corner. Raycasts are off so it cannot intercept input while
    /// shown.
    /// </summary>
    GameObject LogoImage()
    {
        GameObject logo = new GameObject();
        Image logoimage = logo.AddComponent<Image>();
        logoimage.preserveAspect = true;
        Sprite btnsprite = Resources.Load<Sprite>("Sprites/Ulumina Logo");
        logoimage.sprite = btnsprite;
        RectTransform logoRectTransform = logo.GetComponent<RectTransform>();
        logoRectTransform.SetParent(canvas);
        logo.transform.SetAsLastSibling();
        logoRectTransform.localScale = Vector3.one;
        logoRectTransform.sizeDelta = new Vector2(widthLogo, heigthLogo);
        logoRectTransform.anchorMin = new Vector2(1, 0);
        logoRectTransform.anchorMax = new Vector2(1, 0);
        logoRectTransform.pivot = new Vector2(1, 0);
        logo.SetActive(true);
        logoRectTransform.anchoredPosition = new Vector3(posXLogo, posYLogo, 0f);
        logoimage.raycastTarget = false;
        return logo;

    }
}
