/*
 * Shows the money stored under the PlayerPrefs key PlayerMoney, 40000 when absent, adds
 * upgradeAmount to it on Click and saves it at once. It returns to mainSceneName by button or
 * Escape. The display reads the value back from PlayerPrefs, so the text shows what was saved.
 */
using UnityEngine;
using UnityEngine.UI; // UI要素を使用する場合に必要
using UnityEngine.SceneManagement;

public class Upgrade : MonoBehaviour
{
    // 現在の所持金を保存する変数
    private float currentMoney;
    
    // 現在の所持金を表示するテキスト
    public Text currentMoneyText;

    // PlayerPrefsのキー
    private const string PLAYER_MONEY_KEY = "PlayerMoney";

    // 増幅する金額
    public float upgradeAmount = 40000f;

    // 遷移先のシーン名（デフォルトは"Game"）
    public string mainSceneName = "Game";

    public bool resetMoney;

    void Start()
    {
        // Reset runs before the load, so the default of 40000 is what gets shown.
        if(resetMoney)
        {
            ResetMoney();
        }
        LoadAndDisplayMoney();
    }

    // 所持金を読み込んでUIテキストに表示するメソッド
    void LoadAndDisplayMoney()
    {
        currentMoney = PlayerPrefs.GetFloat(PLAYER_MONEY_KEY, 40000f);
        
        if (currentMoneyText != null)
        {
            currentMoneyText.text = $"現在の所持金: {currentMoney:N0}円";
        }
    }

    // ボタンクリック時に呼ばれるメソッド（上書き）
    public void Click()
    {
        // 今の所持金にupgradeAmountを足す
        currentMoney += upgradeAmount;
        
        // PlayerPrefsに保存（上書き）
        SaveMoney();
        
        // UIテキストを更新
        LoadAndDisplayMoney();
        
        // currentMoney now equals the value just saved and reloaded.
        Debug.Log($"お金を{upgradeAmount:N0}円増やしました。総額: {currentMoney:N0}円");
    }

    // 所持金を保存する（上書き保存）
    void SaveMoney()
    {
        // 上書き保存
        PlayerPrefs.SetFloat(PLAYER_MONEY_KEY, currentMoney);
        // Writes to disk now instead of waiting for the application to quit.
        PlayerPrefs.Save(); // 明示的に保存
    }
    
    // 所持金をリセットするメソッド（デバッグ用）
    public void ResetMoney()
    {
        // With the key gone, the following read falls back to 40000.
        PlayerPrefs.DeleteKey(PLAYER_MONEY_KEY);
        LoadAndDisplayMoney();
        Debug.Log("所持金をリセットしました");
    }

    // Mainシーンに戻るメソッド（デバッグ情報付き）
    public void Click_BackMainScene()
    {
        // Checks the build settings first, so a missing scene logs an error instead of being
        // loaded.
        if (SceneExists(mainSceneName))
        {
            SceneManager.LoadScene(mainSceneName);
        }
        else
        {
            Debug.LogError($"シーン '{mainSceneName}' が見つかりません。Build Settingsに追加してください。");
        }
    }

    // シーンが存在するかチェックするメソッド
    private bool SceneExists(string sceneName)
    {
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            // Compares only file names, so a scene with this name at any path counts as present.
            string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
            string sceneFileName = System.IO.Path.GetFileNameWithoutExtension(scenePath);
            
            if (sceneFileName == sceneName)
            {
                return true;
            }
        }
        return false;
    }

    // エラーハンドリング付きでシーンを読み込む
    public void Click_BackMainScene_Safe()
    {
        // If LoadScene throws, the error is logged and build index 0 is loaded instead.
        try
        {
            SceneManager.LoadScene(mainSceneName);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"シーン '{mainSceneName}' の読み込みに失敗しました: {e.Message}");
            Debug.Log("Build Settingsにシーンが追加されているか確認してください。");
            
            // フォールバック: 最初のシーンを読み込む
            SceneManager.LoadScene(0);
        }
    }

    // キーボードショートカット追加
    void Update()
    {
        // ESCキーでMainシーンに戻る
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape uses the build-settings check, not the try/catch version.
            Click_BackMainScene();
        }
    }
}
