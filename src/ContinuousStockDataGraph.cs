/*
 * Draws a live simulated price line and keeps an icon and price label at its tip. Once per
 * updateInterval, UpdateGraphData either resolves a pending bounce off a price limit or appends
 * one step from LoadSimulatedData, while UpdateIconPosition moves the icon and label every frame.
 * These steps share patternOption, initialPriceForPattern, lastClose and isTransitionPending, and
 * GetIconTransform and GetCurrentStockPrice expose the icon and latest price to other scripts.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StockData
{
    public string date;
    public float open;
    public float close;

    public StockData(string date, float open, float close)
    {
        this.date = date;
        this.open = open;
        this.close = close;
    }
}

public class ContinuousStockDataGraph : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public string stockType;
    public float updateInterval = 0.1f;
    public float maxDailyChange = 10f;
    public float lowerLimit = 100f;
    public float maxChangePerPattern = 125f;
    public float upperLimit = 1500f;
    /// <summary>
    /// 1 and 3 make each tick rise 0.1%; 2 and 4 make it fall 0.1%.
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
    /// <summary>
    /// The price the current pattern started from; a new pattern is drawn once the close drifts
    /// maxChangePerPattern away from it.
    /// </summary>
    private float initialPriceForPattern;

    private const float transitionDelay = 0.05f;

    private float nextUpdateTime = 0f;

    private void Start()
    {
        // This sets the frame rate for the whole application, not just this graph.
        Application.targetFrameRate = 60;

        lastClose = Mathf.Clamp(initialPrice, lowerLimit, upperLimit);

        SetNextPattern();
        SetIconAndTextForStockType();

        // stockPriceText exists only after the call above, so this must follow it; a width below
        // 350 grows by 100, e.g. 300 becomes 400.
        RectTransform textRectTransform = stockPriceText.GetComponent<RectTransform>();
        if (textRectTransform != null && textRectTransform.sizeDelta.x < 350f)
        {
            textRectTransform.sizeDelta = new Vector2(textRectTransform.sizeDelta.x + 100, textRectTransform.sizeDelta.y);
        }
    }

    private void Update()
    {
        elapsedTime += Time.deltaTime;

        if (elapsedTime >= nextUpdateTime)
        {
            UpdateGraphData();
            // The next tick is timed from this frame, so ticks come at least updateInterval apart.
            nextUpdateTime = elapsedTime + updateInterval;
        }

        UpdateIconPosition();
    }

    public float GetCurrentStockPrice()
    {
        return lastClose;
    }

    private void UpdateGraphData()
    {
        // elapsedTime only grows, so after the first 0.05 s this check always passes and a
        // pending transition resolves on the next tick.
        if (isTransitionPending && elapsedTime >= transitionDelay)
        {
            // The bounce direction is set after SetNextPattern, whose random pick it replaces.
            SetNextPattern();
            // Pinned at upperLimit the price then falls (pattern 2); pinned at lowerLimit it rises
            // (pattern 1).
            patternOption = lastClose >= upperLimit ? 2 : 1;
            isTransitionPending = false;
        }
        else
        {
            LoadSimulatedData();
        }
    }

    private void SetNextPattern()
    {
        patternOption = Random.Range(1, 5);
        initialPriceForPattern = lastClose;
    }

    private void LoadSimulatedData()
    {
        float open = lastClose;
        // From 500, pattern 1 gives about 500.5 and pattern 2 about 499.5, each with up to ±0.002
        // noise.
        float close = lastClose * (patternOption == 1 || patternOption == 3 ? 1.001f : 0.999f) + Random.Range(-0.002f, 0.002f);

        if (Mathf.Abs(close - open) > maxDailyChange)
        {
            close = open + Mathf.Sign(close - open) * maxDailyChange;
        }

        close = Mathf.Clamp(close, lowerLimit, upperLimit);

        // The bounce is only flagged here; the next tick's UpdateGraphData resolves it instead of
        // adding a point.
        if (close >= upperLimit || close <= lowerLimit)
        {
            if (!isTransitionPending)
            {
                isTransitionPending = true;
            }
        }

        // Rising 0.1% a tick from 500, the close reaches 625 after about 223 ticks, roughly 22 s
        // at 0.1 s each, and a new pattern is drawn.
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
        // Integer division gives one x per tick: counts 0 and 2 map to x 0 and 1, so each close
        // joins the next open in steps.
        lineRenderer.SetPosition(currentPositionCount, new Vector3(currentPositionCount / 2, open, 0));
        lineRenderer.SetPosition(currentPositionCount + 1, new Vector3(currentPositionCount / 2, close, 0));
    }

    private void SetIconAndTextForStockType()
    {
        // Without a sprite at Icons/<stockType> no icon is made, but the price text is still
        // created.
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

        // The first Canvas found is reused, so every graph's label can share it.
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
        stockPriceText.fontSize = 50;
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
            Vector3 textPosition = Camera.main.WorldToScreenPoint(lastPosition + new Vector3(120.5f, iconYOffset, 0));
            stockPriceText.transform.position = textPosition;
            stockPriceText.text = $"¥{lastClose:F2}";
        }
    }

    public Transform GetIconTransform()
    {
        // Null when no sprite was loaded, which leaves CameraMoveRight idle.
        return iconInstance != null ? iconInstance.transform : null;
    }

    private void RemoveOffScreenLineRendererPoints()
    {
        if (Camera.main == null || lineRenderer == null || lineRenderer.positionCount == 0) return;

        Camera mainCamera = Camera.main;
        // For an orthographic camera, size 5 at 16:9 gives a half width of about 8.9 units.
        float cameraHalfWidth = mainCamera.orthographicSize * mainCamera.aspect;

        float leftEdgeOfCamera = mainCamera.transform.position.x - cameraHalfWidth;

        int pointsToRemove = 0;
        for (int i = 0; i < lineRenderer.positionCount; i++)
        {
            if (lineRenderer.GetPosition(i).x < leftEdgeOfCamera)
            {
                pointsToRemove++;
            }
            else
            {
                // Stops at the first visible point, so only a leading run of points is trimmed,
                // which relies on x growing along the line.
                break;
            }
        }

        if (pointsToRemove > 0)
        {
            int newPointCount = lineRenderer.positionCount - pointsToRemove;
            Vector3[] newPositions = new Vector3[newPointCount];
            for (int i = 0; i < newPointCount; i++)
            {
                newPositions[i] = lineRenderer.GetPosition(i + pointsToRemove);
            }

            lineRenderer.positionCount = newPointCount;
            lineRenderer.SetPositions(newPositions);
        }
    }
}
