/*
 * Builds a whole year of simulated prices at Start and draws it once: SimulateOneYear fills
 * yearlyData with 365 daily closes, and DrawYearlyGraph turns them into line points and places the
 * icon and price text at the last one. Nothing runs after Start, so the graph, icon and text stay
 * fixed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContinuousStockDataYear : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public string stockType;
    public float updateInterval = 0.1f;
    public float maxDailyChange = 10f;
    public float lowerLimit = 100f;
    public float maxChangePerPattern = 125f;
    public float upperLimit = 1500f;
    public float initialPrice = 500f;
    private float lastClose;

    private GameObject iconInstance;
    private Text stockPriceText;

    private const int daysInYear = 365;
    /// <summary>
    /// Filled once by SimulateOneYear; DrawYearlyGraph reads it and expects at least one entry.
    /// </summary>
    private List<float> yearlyData = new List<float>();

    private float initialPriceForPattern;

    private void Start()
    {
        Application.targetFrameRate = 60;

        // Clamping first means a year starting above upperLimit begins at upperLimit, e.g. 2000
        // becomes 1500.
        lastClose = Mathf.Clamp(initialPrice, lowerLimit, upperLimit);
        // The icon and text must exist before DrawYearlyGraph calls UpdateIconPosition.
        SetIconAndTextForStockType();
        SimulateOneYear();  // 1年分の株価推移をシミュレーション
        DrawYearlyGraph();  // 1年間の結果をグラフに反映
    }

    private void SimulateOneYear()
    {
        // Each day's price compounds on the previous day's, not on the starting price.
        float currentPrice = lastClose;

        for (int day = 0; day < daysInYear; day++)
        {
            currentPrice = SimulateDailyChange(currentPrice);
            yearlyData.Add(currentPrice);
        }
    }

    private float SimulateDailyChange(float currentPrice)
    {
        // 単純なランダムな株価変動ロジック
        float change = Random.Range(0.99f, 1.01f); // 1%の範囲でランダムに変動
        // With a 0.99 to 1.01 factor a price of 500 moves by at most 5 in a day; the clamp then
        // keeps it between the limits.
        return Mathf.Clamp(currentPrice * change, lowerLimit, upperLimit);
    }

    private void DrawYearlyGraph()
    {
        lineRenderer.positionCount = yearlyData.Count;

        for (int i = 0; i < yearlyData.Count; i++)
        {
            // One point per day 0.1 apart on x, so 365 days span x 0 to 36.4; y is the raw price.
            lineRenderer.SetPosition(i, new Vector3(i * 0.1f, yearlyData[i], 0));  // X軸は日数、Y軸は株価
        }

        // 最後の株価を記録
        lastClose = yearlyData[yearlyData.Count - 1];
        UpdateIconPosition();
    }

    private void SetIconAndTextForStockType()
    {
        Sprite stockSprite = Resources.Load<Sprite>("Icons/" + stockType);
        if (stockSprite != null)
        {
            iconInstance = new GameObject(stockType + "Icon");
            iconInstance.transform.SetParent(transform);
            SpriteRenderer spriteRenderer = iconInstance.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = stockSprite;
            spriteRenderer.sortingOrder = 10;
            iconInstance.transform.localScale = new Vector3(200f, 200f, 1f);
        }

        Canvas canvas = FindObjectOfType<Canvas>();
        if (canvas == null)
        {
            GameObject canvasObj = new GameObject("Canvas");
            canvas = canvasObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvasObj.AddComponent<CanvasScaler>();
            canvasObj.AddComponent<GraphicRaycaster>();
        }

        GameObject textObj = new GameObject(stockType + "PriceText");
        textObj.transform.SetParent(canvas.transform);
        stockPriceText = textObj.AddComponent<Text>();
        stockPriceText.fontSize = 24;
        stockPriceText.alignment = TextAnchor.MiddleLeft;
        stockPriceText.color = Color.white;
        stockPriceText.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
    }

    private void UpdateIconPosition()
    {
        // Skipped when the icon sprite did not load, in which case the text stays empty at its
        // default position.
        if (iconInstance && lineRenderer.positionCount > 0)
        {
            Vector3 lastPosition = lineRenderer.GetPosition(lineRenderer.positionCount - 1);
            Vector3 iconPosition = lastPosition + new Vector3(0.2f, 50f, 0);
            iconInstance.transform.position = iconPosition;
            // The text anchor is converted from world space to screen pixels before being assigned
            // to the UI text.
            Vector3 textPosition = Camera.main.WorldToScreenPoint(lastPosition + new Vector3(100.5f, 50f, 0));
            stockPriceText.transform.position = textPosition;
            stockPriceText.text = $"¥{lastClose:F2}";
        }
    }
}
