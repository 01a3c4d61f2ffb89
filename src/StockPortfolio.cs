/*
 * Keeps an in-memory count of shares per stock type and writes the counts to PlayerPrefs on
 * request. Every change goes through SetOwnedShares, and an unknown type reads as 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StockPortfolio
{
    // 株ごとに保有数を管理するディクショナリ
    private Dictionary<string, int> ownedSharesByType = new Dictionary<string, int>();

    // 株の種類ごとの保有数を取得
    public int GetOwnedShares(string stockType)
    {
        if (ownedSharesByType.ContainsKey(stockType))
        {
            return ownedSharesByType[stockType];
        }
        return 0;
    }

    // 株の種類ごとの保有数を設定
    public void SetOwnedShares(string stockType, int shares)
    {
        ownedSharesByType[stockType] = shares;
    }

    // 株の種類ごとの保有数を増加
    public void AddShares(string stockType, int amount)
    {
        int currentShares = GetOwnedShares(stockType);
        SetOwnedShares(stockType, currentShares + amount);
    }

    // 株の種類ごとの保有数を減少
    public void RemoveShares(string stockType, int amount)
    {
        int currentShares = GetOwnedShares(stockType);
        // Never goes below zero: holding 3 and removing 5 leaves 0, and the entry stays in the
        // dictionary.
        int newShares = Mathf.Max(0, currentShares - amount);
        SetOwnedShares(stockType, newShares);
    }

    // 保有しているすべての株の種類と数を取得
    public Dictionary<string, int> GetAllOwnedShares()
    {
        // Returns a copy, so callers cannot change the holdings through it.
        return new Dictionary<string, int>(ownedSharesByType);
    }

    // 株を保有しているかどうかを確認
    public bool HasShares(string stockType)
    {
        return GetOwnedShares(stockType) > 0;
    }

    // 株ポートフォリオをクリア
    public void ClearPortfolio()
    {
        // Only memory is cleared; PlayerPrefs keys written by an earlier SavePortfolio remain.
        ownedSharesByType.Clear();
    }

    // 株ポートフォリオの保存
    public void SavePortfolio()
    {
        foreach (var stock in ownedSharesByType)
        {
            // Each type is stored under Stock_ plus its name, zero counts included.
            PlayerPrefs.SetInt("Stock_" + stock.Key, stock.Value);
        }
        PlayerPrefs.Save();
    }
}
