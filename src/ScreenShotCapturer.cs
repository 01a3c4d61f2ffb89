/*
 * Each Space press writes the screen to ScreenShot.png, so a later press replaces the earlier
 * image.
 */
using UnityEngine;

public class ScreenShotCapturer : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            CaptureScreenShot("ScreenShot.png");
        }
    }

    private void CaptureScreenShot(string filePath)
    {
        ScreenCapture.CaptureScreenshot(filePath);
    }
}
