/*
 * Writes the current price of the graph whose stockType matches targetStockType every frame, as a
 * whole number with group separators.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateStockPriceDisplay : MonoBehaviour
{
    public Text stockPriceText; // 株価を表示するUIのText
    public string targetStockType; // どの銘柄を表示するか

    ContinuousStockDataGraph[] stockGraphs; // 全ての銘柄を取得

    void Start()
    {
        // 全ての銘柄を取得 (Findでシーン内の全てのオブジェクトを検索)
        stockGraphs = FindObjectsOfType<ContinuousStockDataGraph>();
        UpdateStockPrice();
    }

    void Update()
    {
        UpdateStockPrice();
    }

    void UpdateStockPrice()
    {
        foreach (var stockGraph in stockGraphs)
        {
            if (stockGraph.stockType == targetStockType)
            {
                stockPriceText.text = $"株価: {stockGraph.GetCurrentStockPrice():N0}円";
                // Stops at the first match; with no match the text keeps its previous value.
                return;
            }
        }
    }
}
