/*
 * Tests of the rules the jobs depend on: refused trades, the per-share price and duration lists
 * kept in PlayerPrefs, repair of saved lists that disagree, a scene name missing from the build,
 * and the graph's price limits.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The rules and error paths that the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void RefusedTradesLeaveMoneyAndSharesAndShowTheMessageForTenSeconds()
    {
        Load("Game");
        // With the starting 40,000, 100 StockC shares cost too much, so the purchase is refused.
        Run("click GameManager Click", "wait 0.1", "click TradeC PurchaseStock");
        Assert.Equal("購入するための資金が不足しています。", TextOf("MoneyLossText"));
        // Selling with no shares held is refused with or without a count, and neither refusal
        // changes money or shares.
        Run("click TradeB SellStock", "click TradeB SellStock 1");
        Assert.Equal("売却するための株数が不足しています。", TextOf("MoneyLossText"));
        Assert.Equal("所持金: 40,000円", TextOf("MoneyText"));
        Assert.Equal(": 0株", TextOf("TradeB/SharesText"));
        Assert.Equal(": 0株", TextOf("TradeC/SharesText"));
        // The message is still shown 9.8 s after the last refusal and gone 0.3 s later, so it
        // lasts about ten seconds.
        Run("wait 9.8");
        Assert.NotEqual("", TextOf("MoneyLossText"));
        Run("wait 0.3");
        Assert.Equal("", TextOf("MoneyLossText"));
    }

    [Fact]
    public void PriceAndDurationListsKeepOneEntryPerOwnedShare()
    {
        Load("Game");
        Run("click GameManager Click", "wait 0.1", "click TradeA PurchaseStock");
        AssertListsHold(100);
        Run("click TradeA SellStock 50");
        AssertListsHold(50);
        Run("click TradeA PurchaseStock 50", "click TradeA SellStock");
        AssertListsHold(0);
        Run("click TradeA PurchaseStock 10", "click TradeA SellAllStocks");
        AssertListsHold(0);
    }

    /// <summary>
    /// After saving, the share count and each comma list must agree; empty entries are dropped, so
    /// an empty list counts as 0.
    /// </summary>
    private static void AssertListsHold(int shares)
    {
        Run("click TradeA SavePortfolio");
        Assert.Equal(shares, PlayerPrefs.GetInt("StockA"));
        foreach (string list in new[] { "StockA_Prices", "StockA_Durations" })
        {
            Assert.Equal(shares, PlayerPrefs.GetString(list).Split(',', StringSplitOptions.RemoveEmptyEntries).Length);
        }
    }

    [Fact]
    public void LoadedPortfolioIsRebuiltOnlyWhenItsListsDisagreeWithTheShareCount()
    {
        // StockA claims 3 shares with 2 prices and no durations, so loading detects the mismatch
        // and rebuilds 3 prices and zero durations; StockB's 2, 2 and 2 agree and are kept as
        // stored.
        PlayerPrefs.SetInt("StockA", 3);
        PlayerPrefs.SetString("StockA_Prices", "310,320");
        PlayerPrefs.SetInt("StockB", 2);
        PlayerPrefs.SetString("StockB_Prices", "510,520");
        PlayerPrefs.SetString("StockB_Durations", "4,5");
        Load("Game");
        Run("wait 0.02", "click TradeA SavePortfolio", "click TradeB SavePortfolio");
        Assert.Contains("データの不整合を検出しました", Log);
        Assert.Equal(3, PlayerPrefs.GetString("StockA_Prices").Split(',').Length);
        Assert.Equal("0,0,0", PlayerPrefs.GetString("StockA_Durations"));
        Assert.Equal("510,520", PlayerPrefs.GetString("StockB_Prices"));
        Assert.Equal("4,5", PlayerPrefs.GetString("StockB_Durations"));
    }

    [Fact]
    public void UpgradeStaysPutWhenTheMainSceneIsNotInTheBuild()
    {
        Load("Upgrade");
        // Main is not a scene in the build, so all three back routes log the error and stay on
        // Upgrade.
        Get<Upgrade>("Upgrade").mainSceneName = "Main";
        Run("wait 0.02", "click Upgrade Click_BackMainScene", "click Upgrade Click_BackMainScene_Safe", "key Escape");
        Assert.Equal("Upgrade", SceneManager.GetActiveScene().name);
        Assert.Contains("Error: シーン 'Main' が見つかりません", Log);
    }

    [Fact]
    public void PricesStayWithinTheLimits()
    {
        Load("Game");
        ContinuousStockDataGraph graph = Get<ContinuousStockDataGraph>("StockA");
        graph.lowerLimit = 295f;
        graph.upperLimit = 305f;
        // Twenty seconds in a 10-unit band: every point stays inside, and at least one sits
        // exactly on a limit, which shows that out-of-range prices are clamped.
        Run("click GameManager Click", "wait 20");
        Vector3[] points = Points("StockA");
        Assert.All(points, p => Assert.InRange(p.y, 295f, 305f));
        Assert.Contains(points, p => p.y == 295f || p.y == 305f);
    }
}
