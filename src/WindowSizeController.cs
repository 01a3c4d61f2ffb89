/*
 * Fixes the window size at startup and, on Windows, strips the window's resize border through
 * user32 calls. Start applies the resolution, removes the sizing style, and in windowed mode
 * applies the size again two frames later if the first request did not take. F11 then switches
 * between fullscreen and windowed at the same size.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;

public class WindowSizeController : MonoBehaviour
{
    [Header("ウィンドウ設定")]
    [SerializeField] int width = 2560;
    [SerializeField] int height = 1440;
    [SerializeField] bool fullscreen = false;
    [SerializeField] bool resizable = false;

    [DllImport("user32.dll")]
    private static extern System.IntPtr GetActiveWindow();

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(System.IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong);

    #region Win32定数

    /// <summary>
    /// GWL_STYLE selects the window style word; WS_SIZEBOX is its sizing-border bit.
    /// </summary>
    private const int GWL_STYLE = -16;
    private const int WS_SIZEBOX = 0x00040000;

    #endregion

    void Start()
    {
        Debug.Log($"現在の解像度: {Screen.currentResolution}");
        Screen.SetResolution(width, height, fullscreen);
        DisableResize();

        if (!fullscreen)
        {
            StartCoroutine(ForceWindowSize());
        }
    }

    IEnumerator ForceWindowSize()
    {
        // Two frames give the earlier SetResolution time to apply before Screen.width and
        // Screen.height are compared.
        yield return null; // 1フレーム待つ
        yield return null; // さらに1フレーム待つ

        if (Screen.width != width || Screen.height != height)
        {
            Screen.SetResolution(width, height, fullscreen);
        }
    }

    void DisableResize()
    {
        if (!resizable)
        {
            try
            {
                IntPtr hwnd = GetActiveWindow();
                int style = GetWindowLong(hwnd, GWL_STYLE);
                // Clears only the sizing bit on whichever window is active when Start runs,
                // keeping every other style bit.
                SetWindowLong(hwnd, GWL_STYLE, style & ~WS_SIZEBOX);
            }
            catch (Exception e)
            {
                // Where user32 is unavailable the call throws, and the failure is only logged so
                // startup continues.
                Debug.LogWarning("ウィンドウリサイズ無効化に失敗: " + e.Message);
            }
        }
    }

    void Update()
    {
        // フルスクリーントグル（F11キー）
        if (Input.GetKeyDown(KeyCode.F11))
        {
            ToggleFullscreen();
        }
    }

    void ToggleFullscreen()
    {
        // Toggling does not repeat DisableResize or the two-frame size check.
        fullscreen = !fullscreen;
        Screen.SetResolution(width, height, fullscreen);
        Debug.Log($"フルスクリーン: {fullscreen}");
    }
}
