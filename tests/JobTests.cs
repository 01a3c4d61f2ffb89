/*
 * Scenario tests that load a scene and drive it with Run command strings: click on an object's
 * method with an optional count, wait for seconds, key, hover and leave. Assertions then read UI
 * texts, LineRenderer points, PlayerPrefs, Screen, the captured log and files in the temporary
 * folder. Most Game-scene tests first click GameManager Click, which starts the simulation;
 * without it the scene stays paused, as Job04 checks.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// One test a job of the game, played as the start plays it.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void Job01_GraphsStreamOpenClosePairsWithIconAndPriceLabel()
    {
        Load("Game");
        Run("click GameManager Click", "wait 5");
        foreach (string stock in new[] { "StockA", "StockB", "StockC" })
        {
            Vector3[] points = Points(stock);
            // Points come in open and close pairs, so the count is even, and more than ten pairs
            // must have streamed in the five seconds.
            Assert.True(points.Length > 20 && points.Length % 2 == 0);
            // One tick an updateInterval of 0.1 s, however many graphs play: at most 51 pairs in 5 s.
            Assert.True(points.Length <= 102);
            Assert.All(points, p => Assert.InRange(p.y, 100f, 1500f));
            // With n points the last pair is n-2 and n-1, so n-3 is the previous close: each new
            // open starts at the last close.
            Assert.Equal(points[^3].y, points[^2].y);
            // The last close lies at x one less than the pair count, one unit per pair: 60 points
            // are 30 pairs, so x is 29.
            Assert.Equal(points.Length / 2 - 1, points[^1].x);
            // The icon rides 50 units above the latest close.
            Assert.Equal(points[^1].y + 50f, Commands.Find(stock + "Icon").transform.position.y);
            // The label is the yen sign and the graph's current price with two decimals, formatted
            // in the current culture.
            Assert.Equal($"¥{Price(stock):F2}", TextOf(stock + "PriceText"));
        }
    }

    [Fact]
    public void Job02_CameraEasesTowardStockAIconAfterFiveSeconds()
    {
        Load("Game");
        Run("click GameManager Click", "wait 4.9");
        Transform camera = Commands.Find("Main Camera").transform;
        // At 4.9 s the camera has not left x 0; one second later it must have moved left past
        // -100, but not more than 1000 beyond the StockA icon's x.
        Assert.Equal(0f, camera.position.x);
        Run("wait 1");
        Assert.InRange(camera.position.x, Commands.Find("StockAIcon").transform.position.x - 1000f, -100f);

        // Start order is not defined: a camera whose Start runs before the graph's still follows its icon.
        Load("Upgrade");
        GameObject early = new GameObject("Main Camera");
        early.AddComponent<Camera>();
        early.AddComponent<CameraMoveRight>();
        GameObject stock = new GameObject("StockA");
        ContinuousStockDataGraph graph = stock.AddComponent<ContinuousStockDataGraph>();
        graph.lineRenderer = stock.AddComponent<LineRenderer>();
        graph.stockType = "StockA";
        Run("wait 6");
        Assert.True(early.transform.position.x < -100f);
    }

    [Fact]
    public void Job03_PriceTextsShowEachGraphsPrice()
    {
        Load("Game");
        Run("click GameManager Click", "wait 0.02");
        // Shortly after the start PriceA shows the opening 300; N0 later gives a whole number with
        // group separators.
        Assert.Equal("株価: 300円", TextOf("PriceA"));
        Run("wait 5");
        Assert.Equal($"株価: {Price("StockB"):N0}円", TextOf("PriceB"));
        Assert.Equal($"株価: {Price("StockC"):N0}円", TextOf("PriceC"));
    }

    [Fact]
    public void Job04_SceneStartsPausedAndSpaceOrWaveStartToggles()
    {
        Load("Game");
        Run("wait 1");
        // No points before any input, because the scene opens paused.
        Assert.Empty(Points("StockA"));
        Run("key Space", "wait 1");
        int streamed = Points("StockA").Length;
        Assert.True(streamed > 0);
        // Space resumes both the simulation and the camera; a second Space disables both again and
        // the line stops growing.
        Assert.True(Get<TimeSimulation>("GameManager").enabled && Get<CameraMoveRight>("Main Camera").enabled);
        Run("key Space", "wait 1");
        Assert.Equal(streamed, Points("StockA").Length);
        Assert.False(Get<TimeSimulation>("GameManager").enabled || Get<CameraMoveRight>("Main Camera").enabled);
        // Click also resumes, and it hides the wave start button.
        Run("click GameManager Click", "wait 1");
        Assert.True(Points("StockA").Length > streamed);
        Assert.False(IsShown("WaveStartButton"));
    }

    [Fact]
    public void Job05_BuyAndSellAtTheCurrentPrice()
    {
        Load("Game");
        Run("click GameManager Click", "wait 0.1");
        float price = Price("StockA");
        // PurchaseStock without a count buys 100 shares at the price read just before, paid from
        // the starting 40,000.
        Run("click TradeA PurchaseStock");
        Assert.Equal($"所持金: {40000f - price * 100:N0}円", TextOf("MoneyText"));
        Assert.Equal(": 100株", TextOf("TradeA/SharesText"));
        // 20 bought and 10 sold leave 110; a SellStock with no count then sells 100, leaving 10.
        Run("click TradeA PurchaseStock 20", "click TradeA SellStock 10");
        Assert.Equal(": 110株", TextOf("TradeA/SharesText"));
        Run("click TradeA SellStock");
        Assert.Equal(": 10株", TextOf("TradeA/SharesText"));
        PlayerMoneyDisplay money = Get<PlayerMoneyDisplay>("GameManager");
        float before = money.playerMoney;
        price = Price("StockA");
        Run("click TradeA SellAllStocks");
        // SellAllStocks credits the price times the 10 shares held.
        Assert.Equal(before + price * 10, money.playerMoney);
        Assert.Equal(": 0株", TextOf("TradeA/SharesText"));
        // ResetPortfolio clears the shares and also deletes the saved StockA key that
        // SavePortfolio wrote.
        Run("click TradeA PurchaseStock 5", "click TradeA SavePortfolio", "click TradeA ResetPortfolio");
        Assert.Equal(": 0株", TextOf("TradeA/SharesText"));
        Assert.False(PlayerPrefs.HasKey("StockA"));
    }

    [Fact]
    public void Job06_HoverShowsAndLeaveHidesTheFrames()
    {
        Load("Game");
        Run("wait 0.1");
        Assert.False(IsShown("TradeA/LabelHover"));
        Run("hover TradeA/StockLabelImage");
        Assert.True(IsShown("TradeA/LabelHover"));
        Run("leave TradeA/StockLabelImage", "leave TradeA/SharesOwnedImage");
        Assert.False(IsShown("TradeA/LabelHover") || IsShown("TradeA/SharesHover"));
        Run("hover TradeA/SharesOwnedImage");
        Assert.True(IsShown("TradeA/SharesHover"));
    }

    [Fact]
    public void Job07_MoneyIsLoadedResetAndSaved()
    {
        Load("Game");
        Run("wait 0.02");
        // Empty PlayerPrefs start the money at 40,000.
        Assert.Equal("所持金: 40,000円", TextOf("MoneyText"));
        Run("click GameManager ResetMoneyTo80000");
        Assert.Equal("所持金: 80,000円", TextOf("MoneyText"));
        // ResetMoneyTo80000 saves at once, without SaveMoney.
        Assert.Equal(80000f, PlayerPrefs.GetFloat("PlayerMoney"));
        Run("click GameManager Click", "wait 0.1", "click TradeA PurchaseStock", "click GameManager SaveMoney");
        string shown = TextOf("MoneyText");
        // Reloading the scene shows the money that SaveMoney stored after the purchase.
        Load("Game");
        Run("wait 0.02");
        Assert.Equal(shown, TextOf("MoneyText"));
    }

    [Fact]
    public void Job08_DayThreeSixtyFiveEndsTheWaveAndLocksSpace()
    {
        Load("Game");
        Run("click GameManager Click", "wait 0.02");
        Assert.Equal("1年目, 1日目", TextOf("TimeText"));
        // Shortening the year lets day 365 arrive within the 10.5 s wait.
        Get<TimeSimulation>("GameManager").yearDuration = 0.1f;
        Run("wait 10.5");
        Assert.Equal("1年目, 365日目", TextOf("TimeText"));
        Assert.True(IsShown("WaveEndImage"));
        // The wave end shows the money without separators, and 40,000 gives one star.
        Assert.Equal("40000円", TextOf("WaveEndMoneyText"));
        Assert.Equal("★1", TextOf("UpgradeStarText"));
        int streamed = Points("StockA").Length;
        // After the wave ends, Space neither resumes streaming nor clears the pause.
        Run("key Space", "wait 1");
        Assert.Equal(streamed, Points("StockA").Length);
        Assert.True(Get<PauseManager>("GameManager").isPaused);
    }

    [Fact]
    public void Job09_StarsKeepTheHighestTotalUntilReset()
    {
        PlayerPrefs.SetFloat("PlayerMoney", 120000f);
        PlayerPrefs.SetFloat("UpgradeStarCount", 3.5f);
        Load("Game");
        Run("wait 0.02");
        Assert.Equal("120000円", TextOf("WaveEndMoneyText"));
        // 120,000 gives three stars, and the stored 3.5 is shown as 3.
        Assert.Equal("★3", TextOf("UpgradeStarText"));
        // Lower money does not lower the stored count, which stays 3.5.
        Run("click GameManager ResetMoneyTo80000", "click GameManager CalculateStar");
        Assert.Equal("★3", TextOf("UpgradeStarText"));
        Assert.Equal(3.5f, PlayerPrefs.GetFloat("UpgradeStarCount"));
        Run("click GameManager ResetSavedData");
        Assert.Equal("★0", TextOf("UpgradeStarText"));
        Assert.False(PlayerPrefs.HasKey("UpgradeStarCount"));
        // After ResetSavedData deleted the key, 80,000 gives 2; with 40,000 giving 1 and 120,000
        // giving 3, these cases fit one star per 40,000.
        Run("click GameManager CalculateStar");
        Assert.Equal(2f, PlayerPrefs.GetFloat("UpgradeStarCount"));
    }

    [Fact]
    public void Job10_RestartBringsTheNextYearWithMoneyAndSharesKept()
    {
        Load("Game");
        Run("click GameManager Click", "wait 0.1", "click TradeA PurchaseStock");
        string money = TextOf("MoneyText");
        Get<TimeSimulation>("GameManager").yearDuration = 0.1f;
        // Restarting after the year ends begins year 2 and keeps both the money and the 100
        // shares.
        Run("wait 10.5", "click GameManager Click_Restart", "click GameManager Click", "wait 0.02");
        Assert.Equal("2年目, 1日目", TextOf("TimeText"));
        Assert.Equal(money, TextOf("MoneyText"));
        Assert.Equal(": 100株", TextOf("TradeA/SharesText"));
        // DebugSaveStatus logs the saved year before ClearSavedYear and reports none after it.
        Run("click GameManager DebugSaveStatus", "click GameManager ClearSavedYear", "click GameManager DebugSaveStatus");
        Assert.Contains("Saved year: 1", Log);
        Assert.Contains("No year saved", Log);
    }

    [Fact]
    public void Job11_UpgradeButtonLoadsTheUpgradeScene()
    {
        Load("Game");
        Run("wait 0.02", "click GameManager Click_Upgrade", "wait 0.02");
        Assert.Equal("Upgrade", SceneManager.GetActiveScene().name);
        // The Upgrade scene shows the same 40,000 under its own label.
        Assert.Equal("現在の所持金: 40,000円", TextOf("MoneyText"));
    }

    [Fact]
    public void Job12_UpgradeAddsMoneyAndGoesBackToGame()
    {
        Load("Upgrade");
        Run("wait 0.02");
        Assert.Equal("現在の所持金: 40,000円", TextOf("MoneyText"));
        // Click adds 40,000 and saves it, and ResetMoney returns to 40,000.
        Run("click Upgrade Click");
        Assert.Equal("現在の所持金: 80,000円", TextOf("MoneyText"));
        Assert.Equal(80000f, PlayerPrefs.GetFloat("PlayerMoney"));
        Run("click Upgrade ResetMoney");
        Assert.Equal("現在の所持金: 40,000円", TextOf("MoneyText"));
        // Escape and both back buttons each return to the Game scene from a fresh Upgrade load.
        foreach (string back in new[] { "key Escape", "click Upgrade Click_BackMainScene", "click Upgrade Click_BackMainScene_Safe" })
        {
            Load("Upgrade");
            Run("wait 0.02", back);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void Job13_StarCountShowsTheSavedStars()
    {
        PlayerPrefs.SetFloat("UpgradeStarCount", 3.7f);
        Load("Upgrade");
        Run("wait 0.02");
        // 3.7 stars are cut to 3, not rounded to 4.
        Assert.Equal("★ 3", TextOf("StarText"));
    }

    [Fact]
    public void Job14_TimerCountsDownPausesResetsAndStopsAtZero()
    {
        Load("Game");
        Run("wait 0.5");
        // The countdown starts at 30:00 and shows whole seconds rounded down, so 1799.5 s left
        // reads 29:59.
        Assert.Equal("29:59", TextOf("TimerText"));
        Run("click Canvas PauseTimer", "wait 2");
        Assert.Equal("29:59", TextOf("TimerText"));
        // ResetTimer returns to 30:00 and leaves the timer stopped, so the next second does not
        // count down.
        Run("click Canvas ResetTimer", "wait 1");
        Assert.Equal("30:00", TextOf("TimerText"));
        Assert.False(IsShown("TimeUpPanel"));
        // The full 1800 s reaches 00:00 and shows TimeUpPanel; the timer then stays at 00:00
        // rather than going negative.
        Run("click Canvas StartTimer", "wait 1800");
        Assert.Equal("00:00", TextOf("TimerText"));
        Assert.True(IsShown("TimeUpPanel"));
        Run("wait 1");
        Assert.Equal("00:00", TextOf("TimerText"));
        Run("click Canvas ExitGame");
        // ExitGame asks the engine to quit.
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void Job15_ScreenshotsAreSaved()
    {
        Load("Game");
        // S saves into a Screenshots folder under the working folder, named by a timestamp to the
        // second.
        Run("key S");
        string shots = Path.Combine(Folder, "Screenshots");
        string shot = Assert.Single(Directory.GetFiles(shots));
        Assert.Matches(@"^Screenshot_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d\.png$", Path.GetFileName(shot));
        File.Delete(shot);
        // The button writes into the same folder.
        Run("click Canvas CaptureScreenshot");
        Assert.Single(Directory.GetFiles(shots));
        // Space writes ScreenShot.png by a relative path, which lands in the test's working
        // folder.
        Run("key Space");
        Assert.True(File.Exists(Path.Combine(Folder, "ScreenShot.png")));
    }

    [Fact]
    public void Job16_WindowIsSetAndF11TogglesFullscreen()
    {
        Load("Game");
        Run("wait 0.1");
        // The scene sets a 2560 x 1440 window, and the warning in the log shows that locking the
        // resize failed.
        Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Contains("Warning: ウィンドウリサイズ無効化に失敗", Log);
        Run("key F11");
        Assert.True(Screen.fullScreen);
        Run("key F11");
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void Job17_YearGraphDrawsAYearAtOnce()
    {
        Load("StockYear");
        Run("wait 0.02");
        Vector3[] points = Points("YearGraph");
        // A year is 365 points drawn at once; the last x of 36.4 is 364 × 0.1, so days are 0.1
        // apart.
        Assert.Equal(365, points.Length);
        Assert.All(points, p => Assert.InRange(p.y, 100f, 1500f));
        Assert.Equal(36.4f, points[^1].x, 3);
        Assert.Equal(points[^1].y + 50f, Commands.Find("StockAIcon").transform.position.y);
        // Icon and label follow the last point here too.
        Assert.Equal($"¥{points[^1].y:F2}", TextOf("StockAPriceText"));
    }

    [Fact]
    public void Job18_OneYearGraphStreamsAndRestartsAfterAYear()
    {
        Load("StockYear");
        Run("wait 5");
        Assert.NotEmpty(Points("OneYearGraph"));
        Run("wait 55");
        // Sixty seconds complete a year, which logs StockB's final price, and after the restart
        // the point count stays between 2 and 729.
        Assert.Contains("Year End: Final Stock Price for StockB", Log);
        Assert.InRange(Points("OneYearGraph").Length, 2, 729);
        // Restarting does not duplicate the StockB icon or price text.
        Assert.Single(Engine.Objects, o => o.name == "StockBIcon");
        Assert.Single(Engine.Objects, o => o.name == "StockBPriceText");
    }

    [Fact]
    public void Job19_PortfolioAddsRemovesAndSavesShareCounts()
    {
        StockPortfolio portfolio = new StockPortfolio();
        portfolio.AddShares("StockA", 300);
        portfolio.AddShares("StockB", 100);
        portfolio.RemoveShares("StockA", 100);
        // Removing more shares than are held stops at 0.
        portfolio.RemoveShares("StockB", 500);
        Assert.Equal(new Dictionary<string, int> { ["StockA"] = 200, ["StockB"] = 0 }, portfolio.GetAllOwnedShares());
        Assert.False(portfolio.HasShares("StockB"));
        // This class saves under a Stock_ prefix, unlike the plain StockA key that TradeA
        // SavePortfolio writes in Job05.
        portfolio.SavePortfolio();
        Assert.Equal(200, PlayerPrefs.GetInt("Stock_StockA"));
    }
}
