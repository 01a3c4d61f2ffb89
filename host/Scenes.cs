/*
 * Builds each scene of the game in code and registers each builder under the name that
 * SceneManager.LoadScene looks for, in the order that sets its build index. A builder creates
 * GameObjects, adds components and fills their public fields, and fills private serialized ones
 * through reflection, wiring the scripts to the texts and objects they drive. Engine runs a
 * builder while loading and holds Awake back until the builder returns. As a result, every
 * reference set here is in place before any script's Awake or Start.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The build's scenes, in build order, each made in code as its scene file would hold it.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Registration order is the build order, so Game, Upgrade and StockYear get build indices
        // 0, 1 and 2; loading by name needs these exact strings.
        Engine.RegisterScene("Game", BuildGame);
        Engine.RegisterScene("Upgrade", BuildUpgrade);
        Engine.RegisterScene("StockYear", BuildStockYear);
    }

    private static void BuildGame()
    {
        GameObject manager = new GameObject("GameManager");
        // Engine runs Start and Update in the order behaviours were added, so each frame these
        // five scripts on GameManager run in this order, ahead of the scripts added later.
        manager.AddComponent<PauseManager>();
        PlayerMoneyDisplay moneyDisplay = manager.AddComponent<PlayerMoneyDisplay>();
        WaveEnd waveEnd = manager.AddComponent<WaveEnd>();
        TimeSimulation timeSimulation = manager.AddComponent<TimeSimulation>();
        WaveStartButton waveStartButton = manager.AddComponent<WaveStartButton>();

        string[] stockTypes = { "StockA", "StockB", "StockC" };
        // Paired with stockTypes by index: StockA starts at 300, StockB at 500 and StockC at 800.
        float[] initialPrices = { 300f, 500f, 800f };
        for (int i = 0; i < stockTypes.Length; i++)
        {
            // Graph objects are roots, so their path, as show prints it, is just the stock name.
            GameObject stock = new GameObject(stockTypes[i]);
            LineRenderer line = stock.AddComponent<LineRenderer>();
            ContinuousStockDataGraph graph = stock.AddComponent<ContinuousStockDataGraph>();
            graph.lineRenderer = line;
            graph.stockType = stockTypes[i];
            graph.initialPrice = initialPrices[i];
        }

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraMoveRight>();

        Transform canvas = AddCanvas();
        canvas.gameObject.AddComponent<ScreenshotCapture>();
        canvas.gameObject.AddComponent<ScreenShotCapturer>();
        canvas.gameObject.AddComponent<WindowSizeController>();
        ThirtyMinuteTimer timer = canvas.gameObject.AddComponent<ThirtyMinuteTimer>();

        timeSimulation.timeText = AddText("TimeText", canvas);
        moneyDisplay.moneyText = AddText("MoneyText", canvas);
        // The timer's fields are private serialized ones, so they are set by reflection.
        SetSerialized(timer, "timerText", AddText("TimerText", canvas));
        Text moneyLossText = AddText("MoneyLossText", canvas);
        // The start button is a Text object named WaveStartButton; its script sits on GameManager
        // and is given this object to drive.
        waveStartButton.buttonObject = AddText("WaveStartButton", canvas, "スタート").gameObject;

        GameObject waveEndImage = new GameObject("WaveEndImage");
        waveEndImage.transform.SetParent(canvas);
        waveEnd.moneyText = AddText("WaveEndMoneyText", waveEndImage.transform);
        waveEnd.upgradeStarText = AddText("UpgradeStarText", waveEndImage.transform);
        // Deactivated after its two texts are added, so those texts stay out of show and
        // FindObjectsOfType until a script activates the image.
        waveEndImage.SetActive(false);
        timeSimulation.WaveEndImageObj = waveEndImage;

        Text timeUpPanel = AddText("TimeUpPanel", canvas, "30分経過");
        timeUpPanel.gameObject.SetActive(false);
        // Hidden like WaveEndImage; the timer receives it as the object to show.
        SetSerialized(timer, "objectToShow", timeUpPanel.gameObject);

        foreach (string stockType in stockTypes)
        {
            // Substring(5) drops "Stock", so "StockA" gives "PriceA"; this relies on every stock
            // name starting with those five letters.
            Text priceText = AddText("Price" + stockType.Substring(5), canvas);
            UpdateStockPriceDisplay priceDisplay = priceText.gameObject.AddComponent<UpdateStockPriceDisplay>();
            priceDisplay.stockPriceText = priceText;
            priceDisplay.targetStockType = stockType;
        }

        // Filled in stockTypes order, so index 0 trades StockA, index 1 StockB and index 2 StockC.
        timeSimulation.stockTradings = new StockTrading[stockTypes.Length];
        for (int i = 0; i < stockTypes.Length; i++)
        {
            GameObject trade = new GameObject("Trade" + stockTypes[i].Substring(5));
            trade.transform.SetParent(canvas);
            StockTrading trading = trade.AddComponent<StockTrading>();
            trading.targetStockType = stockTypes[i];
            trading.playerMoneyDisplay = moneyDisplay;
            // All three tradings share one money display and one money-loss text.
            trading.moneyLossText = moneyLossText;
            // Every trade object gets children with the same names, so a path must include
            // "TradeA/", "TradeB/" or "TradeC/" to pick one.
            trading.stockInfoText = AddText("InfoText", trade.transform);
            trading.sharesOwnedText = AddText("SharesText", trade.transform);
            trading.hoverObject = AddText("LabelHover", trade.transform, "株価").gameObject;
            trading.hoverObjectForSharesOwned = AddText("SharesHover", trade.transform, "保持株数").gameObject;
            timeSimulation.stockTradings[i] = trading;
        }
    }

    private static void BuildUpgrade()
    {
        GameObject upgradeObject = new GameObject("Upgrade");
        Upgrade upgrade = upgradeObject.AddComponent<Upgrade>();
        StarCount starCount = upgradeObject.AddComponent<StarCount>();
        Transform canvas = AddCanvas();
        upgrade.currentMoneyText = AddText("MoneyText", canvas);
        // Must match the name registered for the game scene, which LoadScene looks up.
        upgrade.mainSceneName = "Game";
        starCount.starText = AddText("StarText", canvas);
    }

    private static void BuildStockYear()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        AddCanvas();

        GameObject yearGraph = new GameObject("YearGraph");
        LineRenderer yearLine = yearGraph.AddComponent<LineRenderer>();
        ContinuousStockDataYear year = yearGraph.AddComponent<ContinuousStockDataYear>();
        year.lineRenderer = yearLine;
        // The two graphs use different scripts and follow different stocks: the yearly graph
        // follows StockA and the one-year graph StockB.
        year.stockType = "StockA";

        GameObject oneYearGraph = new GameObject("OneYearGraph");
        LineRenderer oneYearLine = oneYearGraph.AddComponent<LineRenderer>();
        StockDataOneYear oneYear = oneYearGraph.AddComponent<StockDataOneYear>();
        oneYear.lineRenderer = oneYearLine;
        oneYear.stockType = "StockB";
    }

    private static Transform AddCanvas()
    {
        // Each scene makes its own root Canvas; loading a scene clears the previous scene's
        // objects, so names do not collide across scenes.
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        return canvas.transform;
    }

    private static Text AddText(string name, Transform parent, string text = "")
    {
        GameObject textObject = new GameObject(name);
        // The parent is set before the Text is added; the RectTransform that the Text brings
        // copies the parent, so the parent is kept.
        textObject.transform.SetParent(parent);
        Text component = textObject.AddComponent<Text>();
        component.text = text;
        return component;
    }

    /// <summary>
    /// Sets a private [SerializeField] field, as the scene file does.
    /// </summary>
    private static void SetSerialized(object component, string field, object value)
    {
        // Only non-public instance fields are searched, and private ones declared on a base class
        // are not found; an unknown name makes GetField return null, so SetValue throws
        // NullReferenceException while the scene is built.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
    }
}
