/*
 * Loads the saved upgrade star count from PlayerPrefs at Start; starText is updated only when the
 * key exists.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StarCount : MonoBehaviour
{
   private const string UPGRADE_STAR_KEY = "UpgradeStarCount";
   public float upgradeStar;
   public Text starText;

   private void Start()
   {
      LoadUpgradeStar();
   }

   private void LoadUpgradeStar()
   {
      if (PlayerPrefs.HasKey(UPGRADE_STAR_KEY))
      {
         upgradeStar = PlayerPrefs.GetFloat(UPGRADE_STAR_KEY);
         Debug.Log($"UpgradeStar loaded: {upgradeStar}");
         // The cast truncates, so 3.7 stars shows as ★ 3.
         starText.text = "★ " + (int)upgradeStar;
      }
      else
      {
         upgradeStar = 0;
         Debug.Log("No saved UpgradeStar found, setting to 0");
      }
   }
}
