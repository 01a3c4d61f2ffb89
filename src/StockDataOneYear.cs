/*
 * Plays the same tick-driven price walk as ContinuousStockDataGraph, but counts simulated days and
 * restarts after 365 of them. Update advances a per-instance timer and calls UpdateGraphData once
 * per updateInterval; each tick either restarts the year, resolves a limit bounce, or appends one
 * day through LoadSimulatedData and AddDataToGraph. UpdateIconPosition then keeps the icon and
 * price text at the newest point every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class StockDataOneYear : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public string stockType;
    public float updateInterval = 0.1f;
    public float maxDailyChange = 10f;
    public float lowerLimit = 100f;
    public float maxChangePerPattern = 125f;
    public float upperLimit = 1500f;
    /// <summary>
    /// 1 and 3 raise the price each tick; 2 and 4 lower it.
    /// </summary>
    private int patternOption = 1;
    public float iconYOffset = 50f;
    public float initialPrice = 500f;

    /// <summary>
    /// Kept per instance, so each graph ticks once every updateInterval however many graphs play.
    /// </summary>
    private float elapsedTime = 0f;
    private float lastClose;

    private GameObject iconInstance;
    private Text stockPriceText;

    private bool isTransitionPending = false;
    private float initialPriceForPattern;

    private const float transitionDelay = 0.05f;

    /// <summary>
    /// Starts at 0, so the first Update always ticks.
    /// </summary>
    private float nextUpdateTime = 0f;

    /// <summary>
    /// Counts only ticks that appended a point; restarts and bounces leave it unchanged.
    /// </summary>
    private int dayCount = 0;
    private const int daysInYear = 365;

    private void Start()
    {
        Application.targetFrameRate = 60;
        InitializeSimulation();
        SetIconAndTextForStockType();  // アイコンとテキストをセット
    }

    private void Update()
    {
        elapsedTime += Time.deltaTime;

        if (elapsedTime >= nextUpdateTime)
        {
            UpdateGraphData();
            nextUpdateTime = elapsedTime + updateInterval;
        }

        UpdateIconPosition();
    }

    private void InitializeSimulation()
    {
        // Clamped start price, e.g. 2000 becomes 1500; SetNextPattern below takes it as its
        // baseline.
        lastClose = Mathf.Clamp(initialPrice, lowerLimit, upperLimit);
        lineRenderer.positionCount = 0;  // グラフをリセット
        dayCount = 0;  // 日数リセット

        SetNextPattern();  // 新しいパターンをセット
    }

    private void UpdateGraphData()
    {
        // A year is 365 appended days, about 36.5 s at the default 0.1 s interval plus any bounce
        // ticks; the restart tick adds no point, and isTransitionPending is not cleared.
        if (dayCount >= daysInYear)
        {
            Debug.Log($"Year End: Final Stock Price for {stockType} is ¥{lastClose:F2}");
            InitializeSimulation();  // 1年後にシミュレーションをリスタート
        }
        else if (isTransitionPending && elapsedTime >= transitionDelay)
        {
            // elapsedTime is never reset, so after the first 0.05 s this always holds and a bounce
            // resolves on the very next tick, forcing a fall from upperLimit and a rise from
            // lowerLimit.
            SetNextPattern();
            patternOption = lastClose >= upperLimit ? 2 : 1;
            isTransitionPending = false;
        }
        else
        {
            LoadSimulatedData();
            dayCount++;  // 1日経過
        }
    }

    private void SetNextPattern()
    {
        // The int overload excludes the max, so this picks 1 to 4.
        patternOption = Random.Range(1, 5);
        initialPriceForPattern = lastClose;
    }

    private void LoadSimulatedData()
    {
        float open = lastClose;
        // Moves 0.1% in the pattern's direction plus up to ±0.002 noise: from 500, pattern 1 gives
        // about 500.5 and pattern 2 about 499.5.
        float close = lastClose * (patternOption == 1 || patternOption == 3 ? 1.001f : 0.999f) + Random.Range(-0.002f, 0.002f);

        if (Mathf.Abs(close - open) > maxDailyChange)
        {
            close = open + Mathf.Sign(close - open) * maxDailyChange;
        }

        close = Mathf.Clamp(close, lowerLimit, upperLimit);

        // A close pinned at either limit marks a bounce for the next tick.
        if (close >= upperLimit || close <= lowerLimit)
        {
            if (!isTransitionPending)
            {
                isTransitionPending = true;
            }
        }

        // A new pattern is drawn once the price drifts maxChangePerPattern from the pattern's
        // start; rising 0.1% a tick from 500 reaches 625 after about 223 ticks.
        if (Mathf.Abs(close - initialPriceForPattern) >= maxChangePerPattern && !isTransitionPending)
        {
            SetNextPattern();
        }

        AddDataToGraph(open, close);
        lastClose = close;
    }

    private void AddDataToGraph(float open, float close)
    {
        int currentPositionCount = lineRenderer.positionCount;
        lineRenderer.positionCount = currentPositionCount + 2;
        // Integer division gives one x per tick: counts 0 and 2 map to x 0 and 1, each holding
        // open then close.
        lineRenderer.SetPosition(currentPositionCount, new Vector3(currentPositionCount / 2, open, 0));
        lineRenderer.SetPosition(currentPositionCount + 1, new Vector3(currentPositionCount / 2, close, 0));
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
        if (iconInstance && lineRenderer.positionCount > 0)
        {
            Vector3 lastPosition = lineRenderer.GetPosition(lineRenderer.positionCount - 1);
            Vector3 iconPosition = lastPosition + new Vector3(0.2f, iconYOffset, 0);
            iconInstance.transform.position = iconPosition;
            Vector3 textPosition = Camera.main.WorldToScreenPoint(lastPosition + new Vector3(100.5f, iconYOffset, 0));
            stockPriceText.transform.position = textPosition;
            stockPriceText.text = $"¥{lastClose:F2}";
        }
    }

    public Transform GetIconTransform()
    {
        return iconInstance != null ? iconInstance.transform : null;
    }
}
