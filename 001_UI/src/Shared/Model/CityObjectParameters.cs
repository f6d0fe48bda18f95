/*
 * Serializable settings for a city object's upgrade cost and its upgrade condition.
 */
using UnityEngine;

namespace Shared.Model
{
  [System.Serializable]
  public class CityObjectParameters
  {
    [Range(1000, 100000)]
    public int UpgradeCost;
    
    public bool UpgadeWithQuestDone;
  }
}
