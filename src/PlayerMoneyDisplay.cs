/*
 * Shows the player's money loaded from PlayerPrefs, defaulting to 40,000 when nothing is stored,
 * and can reset it to 80,000 and save it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMoneyDisplay : MonoBehaviour
{
    public float playerMoney = 1000000f;
    public Text moneyText;

    public bool resetMoney;

    private void Start()
    {
        // Replaces the inspector value of playerMoney with the stored one before it is shown.
        LoadMoney();
        UpdateMoneyDisplay();
        
        if (resetMoney)
        {
            ResetMoneyTo80000();
        }
    }

    public void UpdateMoneyDisplay()
    {
        // N0 shows whole yen with group separators, e.g. 80,000.
        moneyText.text = $"所持金: {playerMoney:N0}円";
    }

    private void LoadMoney()
    {
        // 保存された所持金を取得（デフォルトは40,000円）
        playerMoney = PlayerPrefs.GetFloat("PlayerMoney", 40000f);
    }

    public void SaveMoney()
    {
        // 所持金を保存
        PlayerPrefs.SetFloat("PlayerMoney", playerMoney);
        PlayerPrefs.Save();
    }

    public void ResetMoneyTo80000()
    {
        // 所持金を80,000円にセットして保存
        playerMoney = 80000f;
        SaveMoney();
        UpdateMoneyDisplay();
        Debug.Log($"所持金を{playerMoney:N0}円にリセットしました");
    }
}
