using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Sキーを押すとスクリーンショットを自動保存するコンポーネント
/// Canvasオブジェクトにアタッチして使用します
/// </summary>
public class ScreenshotCapture : MonoBehaviour
{
    [Header("スクリーンショット設定")]
    [Tooltip("スクリーンショットの解像度倍率")]
    public int superSize = 1;

    [Tooltip("スクリーンショットの保存先フォルダ名")]
    public string folderName = "Screenshots";

    [Tooltip("ファイル名の接頭辞")]
    public string fileNamePrefix = "Screenshot";

    [Tooltip("Sキー以外のキーも使いたい場合")]
    public KeyCode screenshotKey = KeyCode.S;

    [Header("自動設定")]
    [SerializeField]
    [Tooltip("スクリーンショットの保存パス")]
    private string savePath;

    void Start()
    {
        // 保存先ディレクトリの設定
        savePath = Path.Combine(Application.persistentDataPath, folderName);

        // フォルダが存在しない場合は作成
        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
            Debug.Log($"スクリーンショット保存フォルダを作成しました: {savePath}");
        }

        // 保存先パスをログに出力
        Debug.Log($"スクリーンショット保存先: {savePath}");
        Debug.Log("Sキーを押すとスクリーンショットが保存されます");
    }

    void Update()
    {
        // 指定したキー(デフォルトはS)が押されたらスクリーンショットを撮影
        if (Input.GetKeyDown(screenshotKey))
        {
            TakeScreenshot();
        }
    }

    /// <summary>
    /// 現在の画面のスクリーンショットを保存する
    /// </summary>
    public void TakeScreenshot()
    {
        // 現在の日時でファイル名を生成
        string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        string fileName = $"{fileNamePrefix}_{timestamp}.png";
        string filePath = Path.Combine(savePath, fileName);

        // スクリーンショットの撮影と保存
        ScreenCapture.CaptureScreenshot(filePath, superSize);

        Debug.Log($"スクリーンショットを保存しました: {filePath}");
    }

    /// <summary>
    /// 保存先フォルダを開く(エディタ実行時のみ有効)
    /// </summary>
    public void OpenScreenshotFolder()
    {
#if UNITY_EDITOR
        if (Directory.Exists(savePath))
        {
            // UnityエディタでFinderを開く
            UnityEditor.EditorUtility.RevealInFinder(savePath);
        }
#endif
    }

    /// <summary>
    /// スクリーンショットボタン用の関数(UI接続用)
    /// </summary>
    public void CaptureScreenshot()
    {
        TakeScreenshot();
    }
}
