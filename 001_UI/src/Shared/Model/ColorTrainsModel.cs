/*
 * Holds color-train settings as model properties: limits and timings, a resource pool, a build
 * schedule list and two integer-keyed dictionaries. Both constructors leave the build schedule
 * with at least six entries. The default one seeds six, and the reader one pads the list once the
 * base class has run. Set makes this model a copy of another, copying the scalars, syncing the
 * lists through TVModel.SetList and syncing the dictionaries in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Replicator.Implementation.Model;

namespace Shared.Model
{
  public class ColorTrainsModel : ComplexModelProperty
  {
    public readonly ModelProperty<int> Limit;
    public readonly ListModelProperty<ResourceType> Pool;
    public readonly ModelProperty<float> Timeout;
    public readonly ModelProperty<float> Interval;
    public readonly ModelProperty<string> ForcedProduction;
    public readonly ModelProperty<float> ForcedTimeout;
    public readonly ModelProperty<int> TrainsScheduled;
    public readonly DictionaryModelProperty<int, int> Schedule;
    public readonly ListModelProperty<BuildScheduleItem> BuildSchedule;
    public readonly DictionaryModelProperty<int, int> RewardCoefficient;

    public ColorTrainsModel()
    {
      Limit = new ModelProperty<int>();
      Pool = new ListModelProperty<ResourceType>();
      Timeout = new ModelProperty<float>();
      Interval = new ModelProperty<float>();
      ForcedProduction = new ModelProperty<string>();
      ForcedTimeout = new ModelProperty<float>();
      TrainsScheduled = new ModelProperty<int>();
      Schedule = new DictionaryModelProperty<int, int> { { 0, 15 } };
      BuildSchedule = new ListModelProperty<BuildScheduleItem>(Enumerable.Range(0, 6).Select(_ => default(BuildScheduleItem)));
      RewardCoefficient = new DictionaryModelProperty<int, int>();
    }
    
    public ColorTrainsModel(BinaryReader reader) : base(reader)
    {
      // The padding runs after the base reader constructor, so a stored list with fewer than six
      // items still ends with six. Longer lists are left as they are.
      while (BuildSchedule.Count < 6)
        BuildSchedule.Add(new BuildScheduleItem());
    }

    public void Set(ColorTrainsModel other)
    {
      Limit.V = other.Limit.V;
      TVModel.SetList(Pool, other.Pool);
      Timeout.V = other.Timeout.V;
      Interval.V = other.Interval.V;
      ForcedProduction.V = other.ForcedProduction.V;
      ForcedTimeout.V = other.ForcedTimeout.V;
      TrainsScheduled.V = other.TrainsScheduled.V;
      TVModel.SetList(BuildSchedule, other.BuildSchedule);

      // Each dictionary is synced in two passes. Keys that other lacks are collected and removed
      // after the loop, so the dictionary is not changed while it is being enumerated. Then every
      // entry of other is written. Example: Schedule {0:15, 3:4} and other {3:5, 7:1} end as {3:5,
      // 7:1}.
      var keysToRemove = new List<int>();
      foreach (var keyValuePair in Schedule)
      {
        if (!other.Schedule.ContainsKey(keyValuePair.Key))
          keysToRemove.Add(keyValuePair.Key);
      }

      foreach (var key in keysToRemove)
        Schedule.Remove(key);
      // Emptied so the same list can collect RewardCoefficient's keys next.
      keysToRemove.Clear();
      
      foreach (var keyValuePair in other.Schedule)
        Schedule[keyValuePair.Key] = keyValuePair.Value;

      foreach (var keyValuePair in RewardCoefficient)
      {
        if (!other.RewardCoefficient.ContainsKey(keyValuePair.Key))
          keysToRemove.Add(keyValuePair.Key);
      }

      foreach (var key in keysToRemove)
        RewardCoefficient.Remove(key);
      
      keysToRemove.Clear();
      foreach (var keyValuePair in other.RewardCoefficient)
        RewardCoefficient[keyValuePair.Key] = keyValuePair.Value;
    }
  }
}
