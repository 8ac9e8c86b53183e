// Stand-in for the game's server: ProcessEventsHandler, which applies each queued client event
// (PlayFabEvents.cs) to the stored state and answers success or failure per event, so the client runs
// the event's Executed or Revert.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.Server
{
    public static partial class PlayFabServerStandIn
    {
        class ClientEvent
        {
            public int eventType;
            public Dictionary<string, string> data;
            public string timeStamp;
            public string eventId;
        }

        class EventOutcome
        {
            public string eventId;
            public bool success;
            public Dictionary<string, string> additionalData;
        }

        /// <summary>Clothing slots of a pet's custom data: "hatAccDress" and "shirtPantHeld", three slots each.</summary>
        static readonly string[] ClothingSlotNames = { "Hat", "Accessory", "Dress", "Shirt", "Pant", "Held" };

        static object ProcessEventsHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            int environment = int.Parse(_p["environment"]);
            EnvironmentRecord world = Environment(_player, environment, _p["roomId"]);
            List<ClientEvent> events = JsonConvert.DeserializeObject<List<ClientEvent>>(_p["events"]);
            List<EventOutcome> results = new List<EventOutcome>();
            foreach (ClientEvent e in events)
            {
                EventOutcome outcome = new EventOutcome { eventId = e.eventId };
                outcome.success = ApplyEvent(_player, world, environment == 4, e, out outcome.additionalData);
                results.Add(outcome);
            }

            // The world's own save data (giggle tree, plots, last time) comes with the events.
            if (environment == 2 || environment == 4)
            {
                Dictionary<string, string> custom = JsonConvert.DeserializeObject<Dictionary<string, string>>(_p["customEnvironmentSaveData"] ?? "{}");
                foreach (KeyValuePair<string, string> pair in custom)
                {
                    world.customData[pair.Key] = pair.Value;
                }
            }
            return new { results };
        }

        /// <summary>Applies one event; false (and nothing changed) when the stored state refuses it.</summary>
        static bool ApplyEvent(ServerPlayer _player, EnvironmentRecord _world, bool _indoors, ClientEvent _e, out Dictionary<string, string> _additional)
        {
            _additional = null;
            Dictionary<string, string> d = _e.data ?? new Dictionary<string, string>();
            switch (_e.eventType)
            {
                case 1: return PlaceItem(_player, _world, _indoors, d);
                case 2: return MoveItem(_world, _indoors, d);
                case 3: return RemoveItem(_player, _world, d);
                case 4: return ModifyCurrency(_player, d);
                case 5: return UpgradeBuildingStarted(_player, d);
                case 6: return UpgradeBuildingComplete(_player, d);
                case 7: return CollectBuildingCurrency(_player, d);
                case 8: return CustomSave(_world, d);
                case 9: return HatchimalPlacedInHouse(_player, d);
                case 10: AddXP(_player, int.Parse(d["amount"])); return true;
                case 11: return true; // PlotUnlocked: the plots' state arrives with the world's custom save data.
                case 12: return ProgressAchievement(_player, d);
                case 13: return AccessoryPlacedOrRemoved(_player, d);
                case 14: return ProgressFTUE(_player, d, out _additional);
                case 15: return ProgressGoal(_player, d);
            }
            return false;
        }

        /// <summary>Item save data: "a" world instance id, "b" inventory instance id, "c" landscape, "d" position, then the caller's keys.</summary>
        static bool PlaceItem(ServerPlayer _player, EnvironmentRecord _world, bool _indoors, Dictionary<string, string> _d)
        {
            string instanceId = _d["b"];
            ItemInstance owned = _player.Inventory.FirstOrDefault(i => i.ItemInstanceId == instanceId);
            _player.PlacedCounts.TryGetValue(instanceId, out int placed);
            if (owned == null || placed >= (owned.RemainingUses ?? 1))
            {
                return false;
            }
            Dictionary<string, string> save = new Dictionary<string, string>(_d);
            save.Remove("worldInstanceId");
            save["a"] = _d["worldInstanceId"];
            save["d"] = PositionString(_d["d"], _indoors);
            _world.allItems[save["a"]] = save;
            _player.PlacedCounts[instanceId] = placed + 1;
            return true;
        }

        static bool MoveItem(EnvironmentRecord _world, bool _indoors, Dictionary<string, string> _d)
        {
            if (!_world.allItems.TryGetValue(_d["worldInstanceId"], out Dictionary<string, string> save))
            {
                return false;
            }
            foreach (KeyValuePair<string, string> pair in _d.Where(x => x.Key != "worldInstanceId"))
            {
                save[pair.Key] = pair.Value;
            }
            save["d"] = PositionString(_d["d"], _indoors);
            return true;
        }

        static bool RemoveItem(ServerPlayer _player, EnvironmentRecord _world, Dictionary<string, string> _d)
        {
            if (!_world.allItems.TryGetValue(_d["worldInstanceId"], out Dictionary<string, string> save))
            {
                return false;
            }
            _world.allItems.Remove(_d["worldInstanceId"]);
            Unplace(_player, save["b"]);
            return true;
        }

        /// <summary>The inventory instance is placed once fewer.</summary>
        static void Unplace(ServerPlayer _player, string _instanceId)
        {
            if (_player.PlacedCounts.TryGetValue(_instanceId, out int placed) && placed > 1)
                _player.PlacedCounts[_instanceId] = placed - 1;
            else
                _player.PlacedCounts.Remove(_instanceId);
        }

        /// <summary>
        /// Events carry the position as JSON of a Vector3; the save holds the text HatchiConvert reads:
        /// {"x":X,"y":Y} for an outdoor grid cell, {"x":X,"y":Y,"z":Z} indoors. The grid cell is the
        /// Vector3's (x, z), or (x, y) when the cell was written into y.
        /// </summary>
        static string PositionString(string _json, bool _indoors)
        {
            JObject v;
            try { v = JObject.Parse(_json); }
            catch (JsonReaderException) { return _json; }
            float x = (float)v["x"], y = (float)v["y"], z = (float)v["z"];
            if (_indoors)
            {
                return JsonConvert.SerializeObject(new { x, y, z });
            }
            int cellY = (int)Math.Round(z != 0 ? z : y);
            return JsonConvert.SerializeObject(new { x = (int)Math.Round(x), y = cellY });
        }

        static bool ModifyCurrency(ServerPlayer _player, Dictionary<string, string> _d)
        {
            return TryAddCurrency(_player, _d["type"], int.Parse(_d["amount"]));
        }

        /// <summary>Charges the UpgradeData cost of the upgrader's current level; coins start the timer, gems finish at once.</summary>
        static bool UpgradeBuildingStarted(ServerPlayer _player, Dictionary<string, string> _d)
        {
            UpgraderRecord upgrader = Upgrader(_player, _d["instanceId"]);
            JToken levels = EnumKeyed(TitleJson("UpgradeData"), typeof(UpgradeTypes), int.Parse(_d["upgradeType"]))?["LevelData"];
            JToken level = levels == null || upgrader.CurrentLevel >= levels.Count() ? null : levels[upgrader.CurrentLevel];
            string code = _d["currencyCode"];
            string currencyName = code == "GE" ? "Gems" : "Coins";
            int currencyNumber = code == "GE" ? 1 : 0;
            JToken cost = level?["upgradeCost"]?["data"]?.FirstOrDefault(c => (string)c["currencyType"] == currencyName || (string)c["currencyType"] == currencyNumber.ToString());
            if (upgrader.IsUpgrading || cost == null || !TryAddCurrency(_player, code, -(int)cost["amount"]))
            {
                return false;
            }
            upgrader.UpgradeTime = NowMs();
            if (code == "GE") upgrader.CurrentLevel++;
            else upgrader.IsUpgrading = true;
            return true;
        }

        static bool UpgradeBuildingComplete(ServerPlayer _player, Dictionary<string, string> _d)
        {
            UpgraderRecord upgrader = Upgrader(_player, _d["instanceId"]);
            if (!upgrader.IsUpgrading)
            {
                return false;
            }
            upgrader.IsUpgrading = false;
            upgrader.CurrentLevel++;
            return true;
        }

        static UpgraderRecord Upgrader(ServerPlayer _player, string _instanceId)
        {
            if (!_player.Upgrades.TryGetValue(_instanceId, out UpgraderRecord upgrader))
            {
                upgrader = new UpgraderRecord();
                _player.Upgrades[_instanceId] = upgrader;
            }
            return upgrader;
        }

        /// <summary>The coins themselves come as a ModifyCurrency event; the generator restarts from empty.</summary>
        static bool CollectBuildingCurrency(ServerPlayer _player, Dictionary<string, string> _d)
        {
            if (!_player.MoneyGenerators.TryGetValue(_d["instanceId"], out MoneyGeneratorRecord generator))
            {
                generator = new MoneyGeneratorRecord();
                _player.MoneyGenerators[_d["instanceId"]] = generator;
            }
            generator.LastCollectTime = NowMs();
            generator.ValueGenerated = 0;
            return true;
        }

        static bool CustomSave(EnvironmentRecord _world, Dictionary<string, string> _d)
        {
            if (!_world.allItems.TryGetValue(_d["worldInstanceId"], out Dictionary<string, string> save))
            {
                return false;
            }
            save["f"] = _d["f"];
            return true;
        }

        /// <summary>The house (an outdoor item) remembers its pet as "hatchiId".</summary>
        static bool HatchimalPlacedInHouse(ServerPlayer _player, Dictionary<string, string> _d)
        {
            if (!_player.Outdoor.allItems.TryGetValue(_d["worldInstanceId"], out Dictionary<string, string> house))
            {
                return false;
            }
            house["hatchiId"] = _d["b"];
            return true;
        }

        /// <summary>Adds progress; the level rises past each threshold that the progress reaches.</summary>
        static bool ProgressAchievement(ServerPlayer _player, Dictionary<string, string> _d)
        {
            string type = _d["achievement"];
            if (!_player.Achievements.TryGetValue(type, out AchievementRecord record))
            {
                record = new AchievementRecord { achievementType = int.Parse(type) };
                _player.Achievements[type] = record;
            }
            record.progress += float.Parse(_d["progress"], CultureInfo.InvariantCulture);
            JToken data = EnumKeyed(TitleJson("AchievementData"), typeof(Zoo.AchievementTypes), record.achievementType);
            while (data != null && AchievementRequirement(data, record.level) > 0 && record.progress >= AchievementRequirement(data, record.level))
            {
                record.level++;
            }
            return true;
        }

        /// <summary>
        /// Puts an owned accessory in (or takes it out of) its clothing slot on an owned pet; a worn
        /// accessory counts as placed, so it can't be worn twice.
        /// </summary>
        static bool AccessoryPlacedOrRemoved(ServerPlayer _player, Dictionary<string, string> _d)
        {
            ItemInstance accessory = _player.Inventory.FirstOrDefault(i => i.ItemInstanceId == _d["itemId"]);
            ItemInstance pet = _player.Inventory.FirstOrDefault(i => i.ItemInstanceId == _d["hatchiId"]);
            CatalogItem accessoryItem = accessory == null ? null : FindCatalogItem(accessory.ItemId);
            if (pet == null || accessoryItem == null || !CustomData(accessoryItem).TryGetValue("PlacementData", out string placement))
            {
                return false;
            }
            int slot = Array.IndexOf(ClothingSlotNames, (string)JObject.Parse(placement)["ClothingType"]);
            if (slot < 0)
            {
                return false;
            }
            string[] slots = ClothingSlots(pet);
            _player.PlacedCounts.TryGetValue(accessory.ItemInstanceId, out int placed);
            if (bool.Parse(_d["placed"]))
            {
                if (placed >= (accessory.RemainingUses ?? 1))
                {
                    return false;
                }
                slots[slot] = accessory.ItemInstanceId;
                _player.PlacedCounts[accessory.ItemInstanceId] = placed + 1;
            }
            else if (slots[slot] == accessory.ItemInstanceId)
            {
                slots[slot] = string.Empty;
                Unplace(_player, accessory.ItemInstanceId);
            }
            pet.CustomData = pet.CustomData ?? new Dictionary<string, string>();
            pet.CustomData["hatAccDress"] = string.Join("|", slots.Take(3));
            pet.CustomData["shirtPantHeld"] = string.Join("|", slots.Skip(3));
            return true;
        }

        static string[] ClothingSlots(ItemInstance _pet)
        {
            Dictionary<string, string> custom = _pet.CustomData ?? new Dictionary<string, string>();
            string first = custom.TryGetValue("hatAccDress", out string a) ? a : "||";
            string second = custom.TryGetValue("shirtPantHeld", out string b) ? b : "||";
            string[] slots = (first + "|" + second).Split('|');
            return slots.Length == 6 ? slots : new string[6].Select(s => string.Empty).ToArray();
        }

        static bool ProgressFTUE(ServerPlayer _player, Dictionary<string, string> _d, out Dictionary<string, string> _additional)
        {
            string bookmark = _d["bookmark"];
            if (!_player.Ftue.bookmarks.Contains(bookmark))
            {
                _player.Ftue.bookmarks.Add(bookmark);
            }
            _additional = new Dictionary<string, string> { { "bookmark", bookmark } };
            return true;
        }

        static bool ProgressGoal(ServerPlayer _player, Dictionary<string, string> _d)
        {
            GoalRecord goal = _player.Goals.activeChapters.SelectMany(c => c.goals).FirstOrDefault(g => g.uniqueId == _d["goalId"]);
            if (goal == null)
            {
                return false;
            }
            goal.currentAmount += int.Parse(_d["progress"]);
            return true;
        }
    }
}
