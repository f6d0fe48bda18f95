/*
 * Holds three string-keyed dictionaries of level objects, productions and cities, and brings them
 * into line with another LevelObjectsModel through Set. Set handles each dictionary in turn with
 * the same steps: it collects and removes keys the source lacks, adds keys this model lacks, and
 * hands keys both share to the entry's own Set. Entries that survive a Set stay the same objects
 * here, so anything holding one of them sees its fields change rather than losing it.
 */
using System.Collections.Generic;
using System.IO;
using Replicator.Implementation.Model;

namespace Shared.Model
{
    public sealed class LevelObjectsModel : ComplexModelProperty
    {
        public readonly DictionaryModelProperty<string, LevelObjectModel> Objects;
        public readonly DictionaryModelProperty<string, ProductionModel> Productions;
        public readonly DictionaryModelProperty<string, CityModel> Cities;

        public LevelObjectsModel()
        {
            Objects = new DictionaryModelProperty<string, LevelObjectModel>();
            Productions = new DictionaryModelProperty<string, ProductionModel>();
            Cities = new DictionaryModelProperty<string, CityModel>();
        }

        public LevelObjectsModel(BinaryReader reader) : base(reader)
        {
        }

        /// <summary>
        /// Example: Objects holding keys a and b, synced with a source holding b and c, ends with a
        /// removed, b updated through its own Set and c added. An empty source empties all three
        /// dictionaries.
        /// </summary>
        public void Set(LevelObjectsModel other)
        {
            //кидаем в массивчик кеееееийс которые нужно удалить
            var keysToRemove = new List<string>();
            foreach (var kv in Objects)
            {
                if (other.Objects.ContainsKey(kv.Key) == false)
                {
                    keysToRemove.Add(kv.Key);
                }
            }

            // Removal runs after the scan so the dictionary is not changed while it is being
            // enumerated.
            foreach (var key in keysToRemove)
            {
                Objects.Remove(key);
            }

            // The same list is reused for Productions and Cities, so clearing it here keeps
            // Objects keys out of the next removal pass.
            keysToRemove.Clear();

            // A key new to this model is added with the source's value. A key both models hold
            // keeps this model's entry, which copies the source's fields through its own Set.
            foreach (var kv in other.Objects)
            {
                if (Objects.ContainsKey(kv.Key) == false)
                {
                    Objects.Add(kv.Key, kv.Value);
                }
                else
                {
                    Objects[kv.Key].Set(kv.Value);
                }
            }

            //кидаем в массивчик кеееееийс которые нужно удалить
            foreach (var kv in Productions)
            {
                if (other.Productions.ContainsKey(kv.Key) == false)
                {
                    keysToRemove.Add(kv.Key);
                }
            }

            foreach (var key in keysToRemove)
            {
                Productions.Remove(key);
            }

            keysToRemove.Clear();

            foreach (var kv in other.Productions)
            {
                if (Productions.ContainsKey(kv.Key) == false)
                {
                    Productions.Add(kv.Key, kv.Value);
                }
                else
                {
                    Productions[kv.Key].Set(kv.Value);
                }
            }

            //кидаем в массивчик кеееееийс которые нужно удалить
            foreach (var kv in Cities)
            {
                if (other.Cities.ContainsKey(kv.Key) == false)
                {
                    keysToRemove.Add(kv.Key);
                }
            }

            foreach (var key in keysToRemove)
            {
                Cities.Remove(key);
            }

            keysToRemove.Clear();

            foreach (var kv in other.Cities)
            {
                if (Cities.ContainsKey(kv.Key) == false)
                {
                    Cities.Add(kv.Key, kv.Value);
                }
                else
                {
                    Cities[kv.Key].Set(kv.Value);
                }
            }
        }
    }
}
