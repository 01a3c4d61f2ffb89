/*
 * Tracks one stock's holdings for the player. The current price comes from the first
 * ContinuousStockDataGraph in the scene whose stockType matches targetStockType, and buys and
 * sells move money through playerMoneyDisplay.playerMoney. Each owned share has one entry in
 * purchasePrices and one in holdingDurations, oldest first, so both lists stay as long as
 * ownedShares, and selling removes from the front. Start finds the graphs, builds two hover icons
 * beside stockInfoText, loads the saved portfolio and then wipes it when reset is set. Update
 * refreshes the texts every frame, and SavePortfolio writes three PlayerPrefs keys named from
 * targetStockType.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Linq;

public class StockTrading : MonoBehaviour
{
    public Text stockInfoText;
    public string targetStockType;
    /// <summary>
    /// Filled once in Start, and every price lookup scans it, so graphs created later are not seen.
    /// </summary>
    ContinuousStockDataGraph[] stockGraphs;
    /// <summary>
    /// Overwritten in Start by LoadPortfolio from the PlayerPrefs key equal to targetStockType.
    /// </summary>
    public int ownedShares = 0;
    public PlayerMoneyDisplay playerMoneyDisplay;
    public GameObject hoverObject; // 表示したい単一オブジェクト
    private Image stockLabelImage;
    private Image sharesOwnedImage; // 「保持株数」用の画像
    public Text sharesOwnedText;
    public GameObject hoverObjectForSharesOwned; // 「保持株数」フレーム用のオブジェクト
    public TimeSimulation timeSimulation;
    /// <summary>
    /// Share count used by the parameterless PurchaseStock and SellStock overloads.
    /// </summary>
    public int sharesToTrade = 100;
    private List<float> purchasePrices = new List<float>();
    /// <summary>
    /// AutoTrade buys when the price is at or below this, and raises it to the sale price after
    /// each automatic sell-off.
    /// </summary>
    public float purchaseThreshold = 300f; 
    /// <summary>
    /// AutoTrade sells when the price is at or above this and at least one share is held.
    /// </summary>
    public float sellThreshold = 400f; 
    private List<int> purchaseDays = new List<int>();
    private List<int> holdingDurations = new List<int>();
    /// <summary>
    /// Incremented once per automatic sell-off in AutoTrade.
    /// </summary>
    public int takeProfitFrequency; //利益確定頻度
    public Text moneyLossText; //所持金がなくなった時のテキスト
    /// <summary>
    /// Handle of the running clear timer, kept so that a newer message can stop it.
    /// </summary>
    private Coroutine clearMoneyLossTextCoroutine;

    /// <summary>
    /// When set, Start wipes the just-loaded portfolio and deletes its saved keys.
    /// </summary>
    public bool reset;

    void Start()
    {
        // Must run before any price lookup, because GetTargetStockPrice iterates this array,
        // including the UpdateStockInfoText call just below.
        stockGraphs = FindObjectsOfType<ContinuousStockDataGraph>();
        // Replaces any Inspector value with the first TimeSimulation found in the scene.
        timeSimulation = FindObjectOfType<TimeSimulation>();
        UpdateStockInfoText();

        // Sprite を Resources フォルダから取得（Assets/Resources/Sprites/StockLabel.png）
        Sprite stockIcon = Resources.Load<Sprite>("Sprites/StockLabel");
        if (stockIcon != null)
        {
            GameObject imageObj = new GameObject("StockLabelImage");
            imageObj.transform.SetParent(stockInfoText.transform.parent); // テキストと同じ階層に配置
            stockLabelImage = imageObj.AddComponent<Image>();
            stockLabelImage.sprite = stockIcon; // Spriteを適用
            stockLabelImage.rectTransform.sizeDelta = new Vector2(75, 75); // 画像サイズ設定

            EventTrigger trigger = imageObj.AddComponent<EventTrigger>();

            // The lambdas read the stockLabelImage field when the pointer event fires, and
            // OnMouseEnter and OnMouseExit compare it by reference to pick which hover object to
            // toggle.
            AddEventTrigger(trigger, EventTriggerType.PointerEnter, data => OnMouseEnter(stockLabelImage));
            AddEventTrigger(trigger, EventTriggerType.PointerExit, data => OnMouseExit(stockLabelImage));
        }
        else
        {
            Debug.LogWarning("指定したSpriteがResourcesフォルダ内に見つかりませんでした。");
        }

        // テキストの左隣に配置
        if (stockLabelImage != null)
        {
            // Uses the text's position before the text is shifted right further down: +70 then -45
            // leaves the icon 25 units right of and 45 below that original position.
            Vector3 textPos = stockInfoText.transform.position + new Vector3(70f, 0, 0); 
            stockLabelImage.transform.position = textPos - new Vector3(45f, 45, 0); // 左と下に45px移動
        }

        // Sprite を Resources フォルダから取得（Assets/Resources/Sprites/SharesOwned.png）
        Sprite sharesOwnedIcon = Resources.Load<Sprite>("Sprites/SharesOwned");
        if (sharesOwnedIcon != null)
        {
            GameObject ownedImageObj = new GameObject("SharesOwnedImage");
            ownedImageObj.transform.SetParent(stockInfoText.transform.parent); // テキストと同じ階層に配置
            sharesOwnedImage = ownedImageObj.AddComponent<Image>();
            sharesOwnedImage.sprite = sharesOwnedIcon; // Spriteを適用
            sharesOwnedImage.rectTransform.sizeDelta = new Vector2(75, 75); // 画像サイズ設定

            EventTrigger trigger = ownedImageObj.AddComponent<EventTrigger>();

            AddEventTrigger(trigger, EventTriggerType.PointerEnter, data => OnMouseEnter(sharesOwnedImage));
            AddEventTrigger(trigger, EventTriggerType.PointerExit, data => OnMouseExit(sharesOwnedImage));

            // Placed 360 right of the label icon, when the StockLabel sprite has loaded.
            if (stockLabelImage != null)
            {
                // The label's anchoredPosition is read after its world position was set above, so
                // this icon sits in the same row, 360 further right; without the label sprite it
                // keeps its default position.
                sharesOwnedImage.rectTransform.anchoredPosition = stockLabelImage.rectTransform.anchoredPosition + new Vector2(360f, 0);
            }
        }
        else
        {
            Debug.LogWarning("指定したSharesOwned SpriteがResourcesフォルダ内に見つかりませんでした。");
        }

        // stockInfoText の座標を右に70移動
        RectTransform stockTextRect = stockInfoText.GetComponent<RectTransform>();
        if (stockTextRect != null)
        {
            // The text moves only after both icons are placed, so the icons keep the positions
            // computed above.
            stockTextRect.anchoredPosition += new Vector2(70, 0);
        }
    
        UpdateStockInfoText();

        // 起動時はホバー対象を非表示に
        if (hoverObject != null)
        {
            hoverObject.SetActive(false);
        }

        // Runs after the graphs are found, because rebuilding mismatched lists needs the current
        // price.
        LoadPortfolio();

        // Checked after loading, so a reset overrides whatever was just loaded.
        if(reset)
        {
            ResetPortfolio();
        }
    }

    void Update()
    {
        UpdateStockInfoText();
    }

    /// <summary>
    /// Buys when the price falls to purchaseThreshold or below, and sells all whole lots of 100
    /// when it reaches sellThreshold; buying is capped by MaxSharesForCurrentYear minus
    /// ownedShares.
    /// </summary>
    void AutoTrade()
    {
        float currentPrice = GetTargetStockPrice();
        int maxShares = timeSimulation.MaxSharesForCurrentYear;

        if (currentPrice <= purchaseThreshold)
        {
            int sharesToBuy = 0;

            // With 80000 or more, buys as many whole lots of 100 as money allows: 100000 at price
            // 250 gives 100000/250/100 = 4, so 400 shares, then capped by the remaining allowance.
            if (playerMoneyDisplay.playerMoney >= 80000f)
            {
                int affordableShares = Mathf.FloorToInt(playerMoneyDisplay.playerMoney / currentPrice / 100) * 100;
                int remainingShares = maxShares - ownedShares;
                sharesToBuy = Mathf.Min(affordableShares, remainingShares);
            }
            else
            {
                // Below 80000, tries one lot of 100, or fewer if the allowance is smaller; a
                // used-up allowance leaves sharesToBuy at 0 or below, and nothing is bought.
                sharesToBuy = Mathf.Min(100, maxShares - ownedShares);
            }

            // The same money test PurchaseStock makes; failing it here skips the call and its
            // warning.
            if (sharesToBuy > 0 && playerMoneyDisplay.playerMoney >= currentPrice * sharesToBuy)
            {
                PurchaseStock(sharesToBuy);
                Debug.Log($"{sharesToBuy}株を{currentPrice}円で購入しました。");
            }
        }
        else if (currentPrice >= sellThreshold && ownedShares > 0)
        {
            // Integer division keeps whole lots: 250 owned gives 250/100 = 2, so 200 are sold and
            // 50 remain.
            int sharesToSell = Mathf.FloorToInt(ownedShares / 100) * 100;
            SellStock(sharesToSell);
            takeProfitFrequency++;
            Debug.Log($"すべての{sharesToSell}株を{currentPrice}円で売却しました。");

            // The next automatic buy triggers only at or below this sale price.
            purchaseThreshold = currentPrice;
            currentPrice += 10;
            
        }
    }

    // 手動で株を売却するメソッド
    public void SellStock(int sharesToSell)
    {
        float currentPrice = GetTargetStockPrice();
        float totalAmount = currentPrice * sharesToSell;

        if (currentPrice > 0 && ownedShares >= sharesToSell)
        {
            playerMoneyDisplay.playerMoney += totalAmount;
            ownedShares -= sharesToSell;
            // RemoveRange needs both lists to hold at least sharesToSell entries, which holds
            // while their lengths equal ownedShares.
            purchasePrices.RemoveRange(0, sharesToSell); // 古い順に売却
            holdingDurations.RemoveRange(0, sharesToSell); // 保持期間も更新
            playerMoneyDisplay.UpdateMoneyDisplay();
            Debug.Log($"{sharesToSell}株の{targetStockType}を売却しました。");
        }
        else
        {
            Debug.LogWarning("売却するための株数が不足しています。");
        }
    }

    // 手動で株を購入するメソッド
    public void PurchaseStock(int sharesToBuy)
    {
        float currentPrice = GetTargetStockPrice();
        float totalCost = currentPrice * sharesToBuy;

        if (currentPrice > 0 && playerMoneyDisplay.playerMoney >= totalCost)
        {
            playerMoneyDisplay.playerMoney -= totalCost;
            ownedShares += sharesToBuy;
            // One entry per share keeps the lists aligned with ownedShares: buying 100 adds 100
            // entries of the same price.
            for (int i = 0; i < sharesToBuy; i++)
            {
                purchasePrices.Add(currentPrice);
                holdingDurations.Add(0); // 初期の保持期間は0
            }
            playerMoneyDisplay.UpdateMoneyDisplay();
        }
        else
        {
            Debug.LogWarning("購入するための資金が不足しているか、最大保有数を超えています。");
        }
    }

    // 手動ですべての株を売却するメソッド（オプション）
    public void SellAllStocks()
    {
        float currentPrice = GetTargetStockPrice();
        float totalAmount = currentPrice * ownedShares;

        if (currentPrice > 0 && ownedShares > 0)
        {
            playerMoneyDisplay.playerMoney += totalAmount;
            ownedShares = 0;
            purchasePrices.Clear();
            holdingDurations.Clear();
            playerMoneyDisplay.UpdateMoneyDisplay();
        }
        else
        {
            Debug.LogWarning("売却するための株がありません。");
        }
    }

    // イベントトリガー追加処理
    void AddEventTrigger(EventTrigger trigger, EventTriggerType eventType, System.Action<BaseEventData> action)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = eventType };
        entry.callback.AddListener(data => action(data));
        trigger.triggers.Add(entry);
    }

    // マウスホバー時の処理
    void OnMouseEnter(Image image)
    {
        if (image == stockLabelImage && hoverObject != null)
        {
            hoverObject.SetActive(true); // 単一オブジェクトを表示
        }
        else if (image == sharesOwnedImage && hoverObjectForSharesOwned != null)
        {
            hoverObjectForSharesOwned.SetActive(true); // 「保持株数」フレーム用のオブジェクトを表示
        }
    }

    // マウスが離れたときの処理
    void OnMouseExit(Image image)
    {
        if (image == stockLabelImage && hoverObject != null)
        {
            hoverObject.SetActive(false); // 単一オブジェクトを非表示
        }
        else if (image == sharesOwnedImage && hoverObjectForSharesOwned != null)
        {
            hoverObjectForSharesOwned.SetActive(false); // 「保持株数」フレーム用のオブジェクトを非表示
        }
    }

    /// <summary>
    /// Button overload using sharesToTrade.
    /// </summary>
    public void PurchaseStock() 
    {
        float currentPrice = GetTargetStockPrice();
        float totalCost = currentPrice * sharesToTrade;

        if (currentPrice > 0 && playerMoneyDisplay.playerMoney >= totalCost)
        {
            playerMoneyDisplay.playerMoney -= totalCost;
            ownedShares += sharesToTrade;
            for (int i = 0; i < sharesToTrade; i++)
            {
                purchasePrices.Add(currentPrice);
                holdingDurations.Add(0); // 初期の保持期間は0
            }
            playerMoneyDisplay.UpdateMoneyDisplay();
            Debug.Log($"{sharesToTrade}株の{targetStockType}を購入しました。");

            // A successful buy clears any earlier failure message at once.
            if (moneyLossText != null)
            {
                moneyLossText.text = "";
            }
        }
        else
        {
            Debug.LogWarning("購入するための資金が不足しています。");

            if (moneyLossText != null)
            {
                moneyLossText.text = "購入するための資金が不足しています。";
                // Restarts the 10-second timer, so repeated failures keep the message up until 10
                // seconds after the last one.
                ClearMoneyLossTextAfterDelay(10f); // 10秒後にテキストをクリア
            }
        }
    }

    /// <summary>
    /// Same rules as SellStock(int) with sharesToTrade, plus the same on-screen message handling as
    /// the parameterless PurchaseStock.
    /// </summary>
    public void SellStock() 
    {
        float currentPrice = GetTargetStockPrice();
        float totalAmount = currentPrice * sharesToTrade;

        if (currentPrice > 0 && ownedShares >= sharesToTrade)
        {
            playerMoneyDisplay.playerMoney += totalAmount;
            ownedShares -= sharesToTrade;
            purchasePrices.RemoveRange(0, sharesToTrade);
            holdingDurations.RemoveRange(0, sharesToTrade);
            playerMoneyDisplay.UpdateMoneyDisplay();
            Debug.Log($"{sharesToTrade}株の{targetStockType}を売却しました。");
            if (moneyLossText != null)
            {
                moneyLossText.text = "";
            }
        }
        else
        {
            Debug.LogWarning("売却するための株数が不足しています。");

            if (moneyLossText != null)
            {
                moneyLossText.text = "売却するための株数が不足しています。";
                ClearMoneyLossTextAfterDelay(10f); // 10秒後にテキストをクリア
            }
        }
    }

    /// <summary>
    /// Runs every frame from Update and once more after layout in Start.
    /// </summary>
    void UpdateStockInfoText()
    {
        float currentPrice = GetTargetStockPrice();
        stockInfoText.text = $": {currentPrice:F2}円      : {ownedShares}株 ";
        // From 10000 shares the count is shown in units of 万 with one decimal: 25000 shows 2.5万株,
        // while 9999 shows 9999株.
        sharesOwnedText.text = ownedShares >= 10000 
        ? $": {ownedShares / 10000f:F1}万株" // 万株単位で表示
        : $": {ownedShares}株";             // 通常の株数表示
    }

    /// <summary>
    /// Returns the price from the first matching graph; 0 means no match, and every buy and sell
    /// treats 0 as a refusal.
    /// </summary>
    float GetTargetStockPrice()
    {
        foreach (var stockGraph in stockGraphs)
        {
            if (stockGraph.stockType == targetStockType)
            {
                return stockGraph.GetCurrentStockPrice();
            }
        }
        Debug.LogWarning($"{targetStockType} の株価が見つかりません。");
        return 0;
    }

    void ClearMoneyLossTextAfterDelay(float delaySeconds = 10f)
    {
        // A newer message stops the older timer, so it is not cleared before its full delay.
        if (clearMoneyLossTextCoroutine != null)
        {
            StopCoroutine(clearMoneyLossTextCoroutine);
        }
        clearMoneyLossTextCoroutine = StartCoroutine(ClearMoneyLossTextCoroutine(delaySeconds));
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so a timeScale of 0 holds the message until time resumes.
    /// </summary>
    System.Collections.IEnumerator ClearMoneyLossTextCoroutine(float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        if (moneyLossText != null)
        {
            moneyLossText.text = "";
        }
    }

    /// <summary>
    /// Two components with the same targetStockType read and write the same three keys.
    /// </summary>
    public void SavePortfolio()
    {
        PlayerPrefs.SetInt(targetStockType, ownedShares);

        // 購入価格をカンマ区切りの文字列に変換して保存
        string pricesString = string.Join(",", purchasePrices.Select(price => price.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        PlayerPrefs.SetString($"{targetStockType}_Prices", pricesString);

        string durationsString = string.Join(",", holdingDurations);
        PlayerPrefs.SetString($"{targetStockType}_Durations", durationsString);

        // ゲーム内で所持している株の価格と数を保存
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A missing key reads as empty and gives an empty list; the share count defaults to 0.
    /// </summary>
    private void LoadPortfolio()
    {
        ownedShares = PlayerPrefs.GetInt(targetStockType, 0);

        // 保存された購入価格を取得
        string pricesString = PlayerPrefs.GetString($"{targetStockType}_Prices", "");
        if (!string.IsNullOrEmpty(pricesString))
        {
            // Written and read in the invariant culture, so a comma is only ever the separator.
            purchasePrices = pricesString.Split(',').Select(price => float.Parse(price, System.Globalization.CultureInfo.InvariantCulture)).ToList();
        }
        else
        {
            purchasePrices = new List<float>();
        }

        // 保存された保持期間を取得
        string durationsString = PlayerPrefs.GetString($"{targetStockType}_Durations", "");
        if (!string.IsNullOrEmpty(durationsString))
        {
            holdingDurations = durationsString.Split(',').Select(int.Parse).ToList();
        }
        else
        {
            holdingDurations = new List<int>();
        }

        // データの不整合を検出してリセット
        if (purchasePrices.Count != ownedShares || holdingDurations.Count != ownedShares)
        {
            Debug.LogWarning("データの不整合を検出しました。リストを初期化します。");
            purchasePrices.Clear();
            holdingDurations.Clear();

            // 初期値でリストを再作成
            float currentPrice = GetTargetStockPrice();
            for (int i = 0; i < ownedShares; i++)
            {
                purchasePrices.Add(currentPrice);
                holdingDurations.Add(0);
            }
        }
    }

/// <summary>
/// Clears the in-memory portfolio and deletes the three keys SavePortfolio writes.
/// </summary>
public void ResetPortfolio()
{
    // ゲーム内の株数をリセット
    ownedShares = 0;
    purchasePrices.Clear();
    holdingDurations.Clear();

    // PlayerPrefs からポートフォリオ関連のデータを削除
    PlayerPrefs.DeleteKey(targetStockType);
    PlayerPrefs.DeleteKey($"{targetStockType}_Prices");
    PlayerPrefs.DeleteKey($"{targetStockType}_Durations");

    // テキストを更新
    UpdateStockInfoText();

    Debug.Log($"{targetStockType}のポートフォリオをリセットしました。");
}

}
