/*
 * Turns the player's money into a saved star score: money divided by the per-star requirement
 * gives a fractional count, and only a count above the one stored in PlayerPrefs replaces it, so
 * the saved value only grows until it is reset. Start loads the stored value before the first
 * calculation, and later calls to CalculateStar or OnMoneyUpdated repeat it.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaveEnd : MonoBehaviour
{
    // PlayerMoneyDisplayのインスタンスを直接参照
    private PlayerMoneyDisplay playerMoneyDisplay;

    [SerializeField]
    private float baseStarRequirement = 40000f; // ★1個を獲得するために必要な所持金

    // 保存用のキー
    private const string UPGRADE_STAR_KEY = "UpgradeStarCount";

    public float upgradeStar = 0;
    private int previousStarCount;

    public Text moneyText;
    public Text upgradeStarText;

    public bool resetStar;


    private void Start()
    {
        // Must sit on the same GameObject; when it is missing, CalculateStar returns early and
        // neither text is ever set.
        playerMoneyDisplay = GetComponent<PlayerMoneyDisplay>();
        
        // PlayerMoneyDisplayが見つからない場合の警告
        if (playerMoneyDisplay == null)
        {
            Debug.LogError("PlayerMoneyDisplayコンポーネントが見つかりません！");
        }

        // 保存されたデータを読み込む
        LoadUpgradeStar();
        
        // ゲーム開始時に星を計算
        CalculateStar();
        
        // Runs after the first calculation, so it also erases anything that calculation just saved
        // and leaves the text at ★0.
        if(resetStar)
        {
            ResetSavedData();
        }
    }

    // 外部から呼ばれる、星計算のメイン関数
    public void CalculateStar()
    {
        if (playerMoneyDisplay == null) return;

        // 表示用テキストの更新
        moneyText.text = (int)playerMoneyDisplay.playerMoney + "円";

        // スコアに基づいて新しい星の数を計算
        float newStarCount = playerMoneyDisplay.playerMoney / baseStarRequirement;

        // 1. 新しい星の数が既存の星の数よりも多い場合（上書き保存）
        if (newStarCount > upgradeStar)
        {
            // With 3.0 stored, money of 100000 (2.5) changes nothing; 160000 (4.0) raises the
            // value and saves it.
            upgradeStar = newStarCount; // ★ 増えたら保存
            SaveUpgradeStar();
        }

        // 星テキストの更新
        upgradeStarText.text = "★" + (int)upgradeStar;
    }

    // アップグレード星の保存
    private void SaveUpgradeStar()
    {
        // Stored as a float so fractional progress survives a restart.
        PlayerPrefs.SetFloat(UPGRADE_STAR_KEY, upgradeStar);
        PlayerPrefs.Save();
        Debug.Log($"UpgradeStar saved: {upgradeStar}");
    }

    // 保存されたアップグレード星の読み込み
    private void LoadUpgradeStar()
    {
        if (PlayerPrefs.HasKey(UPGRADE_STAR_KEY))
        {
            upgradeStar = PlayerPrefs.GetFloat(UPGRADE_STAR_KEY);
            Debug.Log($"UpgradeStar loaded: {upgradeStar}");
        }
        else
        {
            upgradeStar = 0;
            Debug.Log("No saved UpgradeStar found, setting to 0");
        }
    }

    // デバッグ・テスト用：保存データをリセットする場合
    public void ResetSavedData()
    {
        // Clears only the star key; the money text is left as it is.
        PlayerPrefs.DeleteKey(UPGRADE_STAR_KEY);
        upgradeStar = 0;
        upgradeStarText.text = "★0";
        Debug.Log("UpgradeStar data reset");
    }

    // PlayerMoneyDisplayから直接呼び出される専用メソッド
    public void OnMoneyUpdated()
    {
        CalculateStar();
    }
}
