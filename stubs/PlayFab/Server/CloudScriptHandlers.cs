// Stand-in for the game's server: the CloudScript functions PlayFabManager names, one method each. Each
// answers with the plain rule its name, its request and the client's reading of the result imply. A refusal
// comes back as {hErr, hErrMsg, category}, as PlayFabManager.CheckCloudScriptForError reads it: hErr is a
// HatchiPlayFabErrorCodes name for the game's own codes, or the PlayFabErrorCode number otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab.Server
{
    public static partial class PlayFabServerStandIn
    {
        /// <summary>A refusal answered as {hErr, hErrMsg, category}.</summary>
        class Refusal : Exception
        {
            public string Code;
            public string Category;
            public Refusal(string _code, string _message, string _category) : base(_message) { Code = _code; Category = _category; }
        }

        static Refusal Refuse(PlayFabErrorCode _code, string _message, string _category)
        {
            return new Refusal(((int)_code).ToString(), _message, _category);
        }

        internal static ExecuteCloudScriptResult ExecuteCloudScript(string _playFabId, ExecuteCloudScriptRequest _request)
        {
            ServerPlayer player = Caller(_playFabId);
            // Parameters reach the function only when FunctionParameter is a string-to-string
            // dictionary; any other object is dropped and the function gets none, whereas PlayFab
            // passes the whole serialized object to the script as its args.
            Dictionary<string, string> p = _request.FunctionParameter as Dictionary<string, string> ?? new Dictionary<string, string>();
            object answer;
            try
            {
                answer = Run(_request.FunctionName, player, p);
            }
            catch (Refusal refusal)
            {
                // A refused call changes nothing: what it changed in memory is dropped by reading the file again.
                state = null;
                return Answer(new { hErr = refusal.Code, hErrMsg = refusal.Message, category = refusal.Category });
            }
            catch (Failure failure)
            {
                state = null;
                return Answer(new { hErr = ((int)failure.Error.Error).ToString(), hErrMsg = failure.Message, category = "PlayFab" });
            }
            catch (Exception e)
            {
                state = null;
                return new ExecuteCloudScriptResult
                {
                    Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message, StackTrace = e.StackTrace },
                    Logs = new List<LogStatement>(),
                };
            }
            // Changes are saved only when the function returns; any throw clears state so they are
            // lost, while real CloudScript has no such rollback and server calls made before an
            // error stay made.
            Save();
            return Answer(answer);
        }

        /// <summary>The function's answer as the client receives it: a JsonObject in FunctionResult.</summary>
        static ExecuteCloudScriptResult Answer(object _answer)
        {
            return new ExecuteCloudScriptResult
            {
                FunctionResult = _answer == null ? null : JsonObject.FromToken(JToken.Parse(JsonConvert.SerializeObject(_answer))),
                Logs = new List<LogStatement>(),
            };
        }

        static object Run(string _function, ServerPlayer _player, Dictionary<string, string> _p)
        {
            switch (_function)
            {
                case "CheckInitialVersion": return CheckInitialVersion(_player, _p);
                case "PullInitialDataHandler": return PullInitialDataHandler(_player, _p);
                case "ProcessEventsHandler": return ProcessEventsHandler(_player, _p);
                case "GetEnvironmentDataHandler": return GetEnvironmentDataHandler(_player, _p);
                case "PurchaseItemHandler": return PurchaseItemHandler(_player, _p);
                case "SellItemHandler": return SellItemHandler(_player, _p);
                case "RefreshInventoryHandler": return RefreshInventoryHandler(_player, _p);
                case "ConsumeItemHandler": return ConsumeItemHandler(_player, _p);
                case "RollMinigameRewardHandler": return RollMinigameRewardHandler(_player, _p);
                case "ClearPendingEggHatchHandler": return ClearPendingEggHatchHandler(_player, _p);
                case "AttemptNoCodeHatchHandler": return AttemptNoCodeHatchHandler(_player, _p);
                case "ValidateScannedCodeHandler": return ValidateScannedCodeHandler(_player, _p);
                case "FindFriendCodeHandler": return FindFriendCodeHandler(_player, _p);
                case "GetPlayerProfileHandler": return GetPlayerProfileHandler(_player, _p);
                case "GetCurrentPlayersFriendsListHandler": return GetCurrentPlayersFriendsListHandler(_player, _p);
                case "SendGiftHandler": return SendGiftHandler(_player, _p);
                case "OpenGiftHandler": return OpenGiftHandler(_player, _p);
                case "AddStickerToWallHandler": return AddStickerToWallHandler(_player, _p);
                case "SetFavoriteThemeHandler": return SetFavoriteThemeHandler(_player, _p);
                case "SetFavoriteHatchimalHandler": return SetFavoriteHatchimalHandler(_player, _p);
                case "UnlockPlotHandler": return UnlockPlotHandler(_player, _p);
                case "SpeedUpBuildingHandler": return SpeedUpBuildingHandler(_player, _p);
                case "CollectAchievementHandler": return CollectAchievementHandler(_player, _p);
                case "RefreshGoalDataHandler": return RefreshGoalDataHandler(_player, _p);
                case "ClaimChapterHandler": return ClaimChapterHandler(_player, _p);
                case "ClaimDailyRewardHandler": return ClaimDailyRewardHandler(_player, _p);
                case "MarkAllFTUECompleteHandler": return MarkAllFTUECompleteHandler(_player, _p);
                case "Debug_DeleteAccountHandler": return Debug_DeleteAccountHandler(_player, _p);
                case "RestorePurchasesAndroidHandler": return RestorePurchasesAndroidHandler(_player, _p);
                case "Debug_FakeValidateItemHandler":
                case "Debug_BecomeVIPHandler":
                case "Debug_MaxOutGiggleTreeHandler":
                case "Debug_RewardNextDailyRewardHandler":
                    // Debug functions gated by a password the client carries: refused.
                    throw Refuse(PlayFabErrorCode.NotAuthorized, "Debug functions are not available.", "PlayFab");
            }
            throw new InvalidOperationException("No CloudScript function " + _function + ".");
        }

        #region Start
        /// <summary>
        /// From the title data: maintenance while "Maintenance" is true, and a data version below
        /// "LowestSupportedDataVersion" is unsupported. No revision is pinned (version null: the client
        /// keeps its fallback).
        /// </summary>
        static object CheckInitialVersion(ServerPlayer _player, Dictionary<string, string> _p)
        {
            bool maintenance = TitleData.TryGetValue("Maintenance", out string flag) && bool.TryParse(flag, out bool on) && on;
            TitleData.TryGetValue("LowestSupportedDataVersion", out string lowest);
            bool supported = string.IsNullOrEmpty(lowest)
                || Version.TryParse(_p["dataVersion"], out Version sent) && Version.TryParse(lowest, out Version lowestVersion) && sent >= lowestVersion;
            return new { version = (int?)null, isVersionSupported = supported, isMaintenenceInProgress = maintenance };
        }

        static object PullInitialDataHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            StartNewDay(_player);
            AddAvailableChapters(_player);
            return new
            {
                serverTime = NowMs(),
                catalog = Catalog,
                combinedInfo = new GetPlayerCombinedInfoResultPayload
                {
                    UserData = Records(_player.UserData),
                    UserReadOnlyData = Records(ReadOnlyData(_player)),
                    PlayerProfile = Profile(_player),
                    PlayerStatistics = _player.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList(),
                    TitleData = TitleData,
                    UserInventory = _player.Inventory,
                    UserVirtualCurrency = _player.VirtualCurrency,
                },
            };
        }

        /// <summary>
        /// A new (UTC) day since the last daily reward was claimed leaves one to claim; a missed day
        /// starts the streak again from the first row.
        /// </summary>
        static void StartNewDay(ServerPlayer _player)
        {
            LoginRecord login = _player.Misc.loginData;
            long today = DayOf(NowMs());
            if (!login.hasUnclaimed && today > DayOf(login.lastCollectTime))
            {
                login.hasUnclaimed = true;
                if (login.lastCollectTime > 0 && today - DayOf(login.lastCollectTime) > 1)
                {
                    login.streak = 0;
                }
            }
        }

        static long DayOf(long _ms)
        {
            return _ms / (24L * 60 * 60 * 1000);
        }
        #endregion

        #region World
        static object GetEnvironmentDataHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            EnvironmentRecord world = Environment(_player, int.Parse(_p["environment"]), _p["roomId"]);
            return new
            {
                allItems = JsonConvert.SerializeObject(world.allItems),
                instanceData = JsonConvert.SerializeObject(world.customData),
                upgradesAndMoney = UpgradesAndMoney(_player),
            };
        }

        /// <summary>The outdoor world (environment 2, or none given), or the room of that house (environment 4).</summary>
        static EnvironmentRecord Environment(ServerPlayer _player, int _environment, string _roomId)
        {
            if (_environment != 4)
            {
                return _player.Outdoor;
            }
            if (!_player.Rooms.TryGetValue(_roomId, out EnvironmentRecord room))
            {
                room = new EnvironmentRecord();
                _player.Rooms[_roomId] = room;
            }
            return room;
        }

        static object UnlockPlotHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            JToken cost = EnumKeyed(TitleJson("PlotUnlockData"), typeof(Landscape.GridPlotIDs), int.Parse(_p["plotId"]));
            if (cost == null)
            {
                throw Refuse(PlayFabErrorCode.InvalidParams, "No such plot.", "Purchase");
            }
            string code = _p["purchaseType"];
            int price = code == "GE" ? (int)cost["unlockGemCost"] : (int)cost["unlockCoinCost"];
            if (!TryAddCurrency(_player, code, -price))
            {
                throw Refuse(PlayFabErrorCode.InsufficientFunds, "Not enough currency to unlock the plot.", "Purchase");
            }
            return new { };
        }

        static object SpeedUpBuildingHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            int cost = int.Parse(_p["speedUpCost"]);
            UpgraderRecord upgrader;
            if (!_player.Upgrades.TryGetValue(_p["instanceId"], out upgrader) || !upgrader.IsUpgrading)
            {
                throw Refuse(PlayFabErrorCode.InvalidParams, "Nothing is being upgraded there.", "Upgrade");
            }
            if (!TryAddCurrency(_player, "GE", -cost))
            {
                throw Refuse(PlayFabErrorCode.InsufficientFunds, "Not enough gems to speed up.", "Upgrade");
            }
            upgrader.IsUpgrading = false;
            upgrader.CurrentLevel++;
            return new { cost };
        }
        #endregion

        #region Inventory and store
        static object PurchaseItemHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            CatalogItem item = FindCatalogItem(_p["itemId"]);
            int amount = Math.Max(1, int.Parse(_p["amount"]));
            string code = _p["purchaseType"];
            uint price;
            if (item == null || item.VirtualCurrencyPrices == null || !item.VirtualCurrencyPrices.TryGetValue(code, out price) || (code != "CO" && code != "GE"))
            {
                throw Refuse(PlayFabErrorCode.ItemNotFound, "Item is not for sale for that currency.", "Purchase");
            }
            int cost = (int)price * amount;
            if (!TryAddCurrency(_player, code, -cost))
            {
                throw Refuse(PlayFabErrorCode.InsufficientFunds, "Not enough currency.", "Purchase");
            }
            if (item.Bundle != null)
            {
                RewardOut bundle = new RewardOut();
                for (int i = 0; i < amount; i++) GrantItemOrBundle(_player, item.ItemId, bundle);
                return new { item = (ItemInstance)null, purchaseCost = cost, amountPurchased = amount, bundleReward = bundle };
            }
            List<ItemInstance> granted = GrantItem(_player, item, amount);
            return new { item = granted.Last(), purchaseCost = cost, amountPurchased = amount, bundleReward = (RewardOut)null };
        }

        /// <summary>Selling gives back three quarters of the item's price (what the sell popup offers), in its currency.</summary>
        static object SellItemHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            ItemInstance instance = OwnedInstance(_player, _p["itemInstanceId"], "Sale");
            int amount = Math.Max(1, int.Parse(_p["amount"]));
            CatalogItem item = FindCatalogItem(instance.ItemId);
            if (item == null || CustomData(item).TryGetValue("IsSellable", out string sellable) && sellable == "False")
            {
                throw Refuse(PlayFabErrorCode.InvalidParams, "This item can't be sold.", "Sale");
            }
            if ((instance.RemainingUses ?? 1) < amount)
            {
                throw Refuse(PlayFabErrorCode.NoRemainingUses, "Not that many to sell.", "Sale");
            }
            KeyValuePair<string, uint> price = (item.VirtualCurrencyPrices ?? new Dictionary<string, uint>()).FirstOrDefault(c => c.Key == "CO" || c.Key == "GE");
            string code = price.Key ?? "CO";
            int profit = (int)(price.Value * 3 / 4) * amount;
            TakeUses(_player, instance, amount);
            TryAddCurrency(_player, code, profit);
            return new { instanceId = instance.ItemInstanceId, amount, profit, virtualCurrency = code };
        }

        static object RefreshInventoryHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            return new { placedCounts = _player.PlacedCounts, virtualCurrencies = _player.VirtualCurrency, inventory = _player.Inventory };
        }

        /// <summary>Uses up an item; each use of an egg (PostConsumeEvent EggHatch) hatches a pet, of a bundle gives its contents.</summary>
        static object ConsumeItemHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            ItemInstance instance = OwnedInstance(_player, _p["itemInstanceId"], "Egg");
            int count = Math.Max(1, int.Parse(_p["consumeCount"]));
            if ((instance.RemainingUses ?? 1) < count)
            {
                throw Refuse(PlayFabErrorCode.NoRemainingUses, "No uses left.", "Egg");
            }
            TakeUses(_player, instance, count);
            CatalogItem item = FindCatalogItem(instance.ItemId);
            RewardOut reward = new RewardOut();
            if (item != null && CustomData(item).TryGetValue("PostConsumeEvent", out string postEvent) && postEvent == "EggHatch")
            {
                for (int i = 0; i < count; i++) reward.items.AddRange(GrantItem(_player, PetToHatch(_player, item), 1));
                _player.Misc.pendingHatchData = new PendingHatchRecord { redeemedRewards = reward };
            }
            else if (item != null && item.Bundle != null)
            {
                for (int i = 0; i < count; i++) GrantItemOrBundle(_player, item.ItemId, reward);
            }
            return new
            {
                friendCode = _player.Misc.friendCode,
                becameVIP = false,
                itemInstanceId = instance.ItemInstanceId,
                remainingUses = instance.RemainingUses ?? 0,
                consumeReward = reward,
            };
        }

        /// <summary>
        /// The pet an egg hatches: the first of the egg's "Pets" (custom data, comma separated; else every
        /// catalog pet) that the player doesn't own yet, else the first.
        /// </summary>
        static CatalogItem PetToHatch(ServerPlayer _player, CatalogItem _egg)
        {
            string listed = _egg != null && CustomData(_egg).TryGetValue("Pets", out string pets) ? pets : null;
            List<CatalogItem> candidates = listed != null
                ? listed.Split(',').Select(id => FindCatalogItem(id.Trim())).Where(c => c != null).ToList()
                : Catalog.Where(c => c.ItemClass == "Character").ToList();
            if (candidates.Count == 0)
            {
                throw Refuse(PlayFabErrorCode.ItemNotFound, "No pet to hatch.", "Egg");
            }
            return candidates.FirstOrDefault(pet => !_player.Inventory.Any(i => i.ItemId == pet.ItemId)) ?? candidates[0];
        }

        static ItemInstance OwnedInstance(ServerPlayer _player, string _instanceId, string _category)
        {
            ItemInstance instance = _player.Inventory.FirstOrDefault(i => i.ItemInstanceId == _instanceId);
            if (instance == null)
            {
                throw Refuse(PlayFabErrorCode.ItemNotOwned, "Item not owned.", _category);
            }
            return instance;
        }

        /// <summary>Takes uses from an instance; one with none left (or with no uses) leaves the inventory and the world.</summary>
        static void TakeUses(ServerPlayer _player, ItemInstance _instance, int _count)
        {
            _instance.RemainingUses = (_instance.RemainingUses ?? 1) - _count;
            if (_instance.RemainingUses <= 0)
            {
                _player.Inventory.Remove(_instance);
                _player.PlacedCounts.Remove(_instance.ItemInstanceId);
                _instance.RemainingUses = 0;
                // A sold or used-up item also leaves the world and the rooms it was placed in.
                foreach (EnvironmentRecord world in _player.Rooms.Values.Append(_player.Outdoor))
                {
                    foreach (string placed in world.allItems.Where(i => i.Value.TryGetValue("b", out string b) && b == _instance.ItemInstanceId).Select(i => i.Key).ToList())
                    {
                        world.allItems.Remove(placed);
                    }
                }
            }
        }

        /// <summary>Receipts can't be checked here: restoring never succeeds.</summary>
        static object RestorePurchasesAndroidHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            throw Refuse(PlayFabErrorCode.InvalidReceipt, "Purchases could not be restored.", "Purchase");
        }
        #endregion

        #region Minigames and eggs
        /// <summary>
        /// The score is the minigame XP earned (its "Minigame&lt;type&gt;" level track in the title data, kept
        /// in the statistics), and coins of a tenth of the score; each minigame level reached gives its named reward.
        /// </summary>
        static object RollMinigameRewardHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            int score = Math.Max(0, int.Parse(_p["score"]));
            string track = "Minigame" + _p["minigameType"];
            _player.Statistics.TryGetValue(track + "Level", out int startingLevel);
            _player.Statistics.TryGetValue(track + "XP", out int startingXP);

            RewardOut eor = new RewardOut { coins = score / 10 };
            TryAddCurrency(_player, "CO", eor.coins);

            List<RewardOut> levelUps = new List<RewardOut>();
            int level = startingLevel;
            int xp = startingXP + score;
            List<JToken> levels = LevelTrack(track);
            // As the client's reward track reads it: level N's row is the XP that completes it and the
            // reward given then; the last row can be completed too.
            while (level < levels.Count && (int)levels[level]["xpRequired"] > 0 && xp >= (int)levels[level]["xpRequired"])
            {
                xp -= (int)levels[level]["xpRequired"];
                levelUps.Add(GiveReward(_player, NamedReward((string)levels[level]["rewardName"])));
                level++;
            }
            _player.Statistics[track + "Level"] = level;
            _player.Statistics[track + "XP"] = xp;

            Dictionary<string, List<RewardOut>> rewards = new Dictionary<string, List<RewardOut>> { { "4", new List<RewardOut> { eor } } };
            if (levelUps.Count > 0) rewards["1"] = levelUps;
            return new { rewards = new { rewards }, startingXP, startingLevel, xpEarned = score };
        }

        static object ClearPendingEggHatchHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            _player.Misc.pendingHatchData = null;
            return new { success = true };
        }

        /// <summary>The free egg for a player without a toy: once per player, it hatches a pet.</summary>
        static object AttemptNoCodeHatchHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            if (_player.Misc.openedFTUEEgg)
            {
                throw new Refusal("CodeAlreadyClaimed", "The free egg was already opened.", "Egg");
            }
            _player.Misc.openedFTUEEgg = true;
            RewardOut reward = new RewardOut();
            reward.items.AddRange(GrantItem(_player, PetToHatch(_player, null), 1));
            _player.Misc.pendingHatchData = new PendingHatchRecord { redeemedRewards = reward };
            return new { rewards = Collection(3, reward), success = true };
        }

        /// <summary>A toy code is proof of a purchase, which this stand-in can't check: every code is refused.</summary>
        static object ValidateScannedCodeHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            throw new Refusal("CodeInvalid", "Code not recognised.", "Code");
        }
        #endregion

        #region Social
        /// <summary>Entering a friend's code sends a request (result 1), or links both when they asked first (result 2).</summary>
        static object FindFriendCodeHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            long today = DayOf(NowMs());
            if (_player.FailedCodesDay != today)
            {
                _player.FailedCodesDay = today;
                _player.FailedCodesToday = 0;
            }
            if (_player.FailedCodesToday >= 10)
            {
                throw new Refusal("TooManyRetries", "Too many wrong codes today.", "Code");
            }
            string code = _p.TryGetValue("code", out string c) ? c : string.Empty;
            ServerPlayer friend = State.Players.FirstOrDefault(pl => pl.Misc.friendCode == code);
            if (friend == null || friend == _player)
            {
                _player.FailedCodesToday++;
                Save();
                throw new Refusal("CodeInvalid", friend == null ? "No player has this code." : "This is your own code.", "Code");
            }
            if (_player.Friends.Contains(friend.PlayFabId) || _player.FriendRequestsSent.Contains(friend.PlayFabId))
            {
                throw new Refusal("DuplicateFriendRequest", "Already asked.", "Code");
            }
            int result = 1;
            if (friend.FriendRequestsSent.Remove(_player.PlayFabId))
            {
                _player.Friends.Add(friend.PlayFabId);
                friend.Friends.Add(_player.PlayFabId);
                result = 2;
            }
            else
            {
                _player.FriendRequestsSent.Add(friend.PlayFabId);
            }
            return new { result, friendId = friend.PlayFabId, friendName = friend.DisplayName };
        }

        static object GetPlayerProfileHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            ServerPlayer shown = _p.TryGetValue("playFabId", out string id) && !string.IsNullOrEmpty(id) ? PlayerById(id) : _player;
            return new { playerData = shown.Profile, profile = Profile(shown), friends = FriendsList(shown) };
        }

        static object GetCurrentPlayersFriendsListHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            return FriendsList(_player);
        }

        /// <summary>Friends, and as pending the players who asked to be friends with this one.</summary>
        static object FriendsList(ServerPlayer _player)
        {
            List<FriendInfo> friends = _player.Friends.Select(id => State.Players.FirstOrDefault(pl => pl.PlayFabId == id)).Where(f => f != null)
                .Select(f => new FriendInfo { FriendPlayFabId = f.PlayFabId, TitleDisplayName = f.DisplayName, Profile = Profile(f) }).ToList();
            var pending = State.Players.Where(pl => pl.FriendRequestsSent.Contains(_player.PlayFabId))
                .Select(pl => new { playFabId = pl.PlayFabId, name = pl.DisplayName }).ToList();
            return new { friends, pending };
        }

        /// <summary>One gift a day to each friend: the "Gift" title reward (or 10 coins) goes to their inbox.</summary>
        static object SendGiftHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            ServerPlayer friend = Friend(_player, _p["playerId"], "Gift");
            long now = NowMs();
            if (_player.Profile.sentGifts.Any(g => g.reciever == friend.PlayFabId && DayOf(g.timeCreated) == DayOf(now)))
            {
                throw Refuse(PlayFabErrorCode.InvalidParams, "A gift was already sent to this friend today.", "Gift");
            }
            RewardRecord reward = TitleJson("RewardData")?["Gift"]?.ToObject<RewardRecord>() ?? new RewardRecord { coins = 10 };
            GiftRecord gift = new GiftRecord { msgId = friend.NextMessageId++, sender = _player.PlayFabId, senderName = _player.DisplayName, reward = reward };
            friend.Profile.gifts.Add(gift);
            MessageReceiptRecord receipt = new MessageReceiptRecord { msgId = gift.msgId, reciever = friend.PlayFabId, timeCreated = now };
            _player.Profile.sentGifts.Add(receipt);
            return new { receipt };
        }

        static object OpenGiftHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            int msgId = int.Parse(_p["msgId"]);
            GiftRecord gift = _player.Profile.gifts.FirstOrDefault(g => g.msgId == msgId);
            if (gift == null)
            {
                throw Refuse(PlayFabErrorCode.ItemNotFound, "No such gift.", "Gift");
            }
            _player.Profile.gifts.Remove(gift);
            return new { msgId, rewards = Collection(7, GiveReward(_player, gift.reward)) };
        }

        /// <summary>One sticker a day on each friend's wall.</summary>
        static object AddStickerToWallHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            ServerPlayer friend = Friend(_player, _p["playerId"], "Sticker");
            int sticker = int.Parse(_p["stickerType"]);
            long now = NowMs();
            if (sticker < 1 || sticker > 4)
            {
                throw Refuse(PlayFabErrorCode.InvalidParams, "No such sticker.", "Sticker");
            }
            if (_player.Profile.sentStickers.Any(s => s.reciever == friend.PlayFabId && DayOf(s.timeCreated) == DayOf(now)))
            {
                throw Refuse(PlayFabErrorCode.InvalidParams, "A sticker was already sent to this friend today.", "Sticker");
            }
            WallRecord stickerAdded = new WallRecord { sticker = sticker, displayName = _player.DisplayName, playerId = _player.PlayFabId };
            friend.Profile.wall.Add(stickerAdded);
            StickerReceiptRecord receipt = new StickerReceiptRecord { reciever = friend.PlayFabId, timeCreated = now };
            _player.Profile.sentStickers.Add(receipt);
            return new { stickerAdded, receipt };
        }

        static ServerPlayer Friend(ServerPlayer _player, string _playFabId, string _category)
        {
            if (!_player.Friends.Contains(_playFabId))
            {
                throw Refuse(PlayFabErrorCode.InvalidParams, "Not a friend.", _category);
            }
            return PlayerById(_playFabId);
        }

        static object SetFavoriteThemeHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            _player.Profile.favoriteTheme = int.Parse(_p["favoriteTheme"]);
            return new { };
        }

        /// <summary>The favourite is an owned pet instance; its worn clothing is copied from the pet's custom data.</summary>
        static object SetFavoriteHatchimalHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            ItemInstance pet = OwnedInstance(_player, _p["favoriteHatchimal"], "Unknown");
            FavoriteHatchimalRecord favorite = new FavoriteHatchimalRecord { hatchimalInstanceId = pet.ItemInstanceId, hatchimalId = pet.ItemId };
            string[] slots = ClothingSlots(pet);
            for (int i = 0; i < slots.Length; i++)
            {
                ItemInstance worn = _player.Inventory.FirstOrDefault(it => it.ItemInstanceId == slots[i]);
                if (worn != null) favorite.clothing[ClothingSlotNames[i]] = worn.ItemId;
            }
            _player.Profile.favoriteHatchimalData = favorite;
            return new { };
        }
        #endregion

        #region Progress
        /// <summary>
        /// Claims the next level of an achievement, once reached and not yet collected: its XP/gem/coin
        /// rewards grow per level up to their cap.
        /// </summary>
        static object CollectAchievementHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            int type = int.Parse(_p["achievement"]);
            JToken data = EnumKeyed(TitleJson("AchievementData"), typeof(Zoo.AchievementTypes), type);
            AchievementRecord record;
            if (data == null || !_player.Achievements.TryGetValue(type.ToString(), out record) || record.collectedLevel >= record.level)
            {
                throw Refuse(PlayFabErrorCode.InvalidParams, "Nothing to collect.", "Achievement");
            }
            RewardOut reward = new RewardOut();
            string[] rewardTypes = { "Coins", "Gems", "XP" };
            for (int t = 0; t < rewardTypes.Length; t++)
            {
                JToken rewardData = data["rewards"]?[rewardTypes[t]] ?? data["rewards"]?[t.ToString()];
                if (rewardData == null) continue;
                int amount = Math.Min((int)rewardData["incrementPerLevel"] * (record.collectedLevel + 1), (int)rewardData["maxReward"]);
                if (t == 0) reward.coins = amount;
                if (t == 1) reward.gems = amount;
                if (t == 2) reward.xp = amount;
            }
            record.collectedLevel++;
            TryAddCurrency(_player, "CO", reward.coins);
            TryAddCurrency(_player, "GE", reward.gems);
            AddXP(_player, reward.xp);
            return new { rewards = Collection(6, reward) };
        }

        static object RefreshGoalDataHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            return new { newChapters = AddAvailableChapters(_player) };
        }

        /// <summary>
        /// A chapter whose goals are all done gives its coins, gems and XP, and opens the chapters that follow it.
        /// A goal of plots, the giggle tree or the player level is also done when the player's state reaches it.
        /// </summary>
        static object ClaimChapterHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            string storyId = _p["storyId"];
            int chapter = int.Parse(_p["chapter"]);
            ChapterRecord active = _player.Goals.activeChapters.FirstOrDefault(c => c.storyId == storyId && c.chapter == chapter);
            string[] story = ReadCSV("GoalStories").FirstOrDefault(r => r[0] == storyId && Int(r, 1) == chapter);
            if (active == null || story == null)
            {
                throw Refuse(PlayFabErrorCode.InvalidParams, "Chapter is not active.", "Goal");
            }
            List<string[]> goals = ReadCSV("Goals");
            foreach (GoalRecord goal in active.goals)
            {
                string[] row = goals.FirstOrDefault(g => g[0] == goal.goalId);
                if (row != null && Math.Max(goal.currentAmount, StateAmount(_player, row[2].Trim())) < Int(row, 3))
                {
                    throw Refuse(PlayFabErrorCode.InvalidParams, "Chapter goals are not complete.", "Goal");
                }
            }
            _player.Goals.activeChapters.Remove(active);
            _player.Goals.claimedChapters.Add(active);
            RewardOut reward = new RewardOut { coins = Int(story, 4), gems = Int(story, 5), xp = Int(story, 6) };
            TryAddCurrency(_player, "CO", reward.coins);
            TryAddCurrency(_player, "GE", reward.gems);
            AddXP(_player, reward.xp);
            return new { storyId, chapter, success = true, rewards = Collection(5, reward), newChapters = AddAvailableChapters(_player) };
        }

        /// <summary>
        /// What the player's state shows for the goal types that the client takes from it when the goal
        /// starts: the plots unlocked (the first plot always is), the giggle tree's level, the player
        /// level; 0 for other types.
        /// </summary>
        static int StateAmount(ServerPlayer _player, string _goalType)
        {
            Dictionary<string, string> world = _player.Outdoor.customData;
            switch (_goalType)
            {
                case "UnlockPlots":
                    Dictionary<string, string> plots = world.TryGetValue("Plots", out string plotData) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(plotData) : new Dictionary<string, string>();
                    return 1 + plots.Count(plot => plot.Key != "Plot_01" && UpgraderLevel(_player, (string)JObject.Parse(plot.Value)["upgraderId"]) >= 1);
                case "IncreaseGiggleTreeLevel":
                    return world.TryGetValue("GiggleTree", out string tree) ? UpgraderLevel(_player, (string)JObject.Parse(tree)["upgradeId"]) : 0;
                case "IncreasePlayerLevel":
                    return _player.Level.level;
            }
            return 0;
        }

        static int UpgraderLevel(ServerPlayer _player, string _upgraderId)
        {
            return _upgraderId != null && _player.Upgrades.TryGetValue(_upgraderId, out UpgraderRecord upgrader) ? upgrader.CurrentLevel : 0;
        }

        /// <summary>
        /// Opens every chapter of the GoalStories title data that is neither active nor claimed, whose level is
        /// reached and whose DependsOn chapter ("story,chapter") is claimed. Returns the new chapters.
        /// </summary>
        static List<ChapterRecord> AddAvailableChapters(ServerPlayer _player)
        {
            List<ChapterRecord> added = new List<ChapterRecord>();
            foreach (string[] row in ReadCSV("GoalStories"))
            {
                string storyId = row[0];
                int chapter = Int(row, 1);
                bool known = _player.Goals.activeChapters.Concat(_player.Goals.claimedChapters).Any(c => c.storyId == storyId && c.chapter == chapter);
                string dependsOn = row.Length > 2 ? row[2].Trim() : string.Empty;
                bool dependencyMet = dependsOn == string.Empty || _player.Goals.claimedChapters.Any(c => dependsOn == c.storyId + "," + c.chapter);
                if (known || !dependencyMet || _player.Level.level < Int(row, 3))
                {
                    continue;
                }
                ChapterRecord opened = new ChapterRecord { storyId = storyId, chapter = chapter };
                string goalIds = row.Length > 11 ? row[11] : string.Empty;
                foreach (string goalId in goalIds.Split(',').Select(g => g.Trim()).Where(g => g != string.Empty))
                {
                    opened.goals.Add(new GoalRecord { uniqueId = storyId + "-" + chapter + "-" + goalId, goalId = goalId, currentAmount = 0 });
                }
                _player.Goals.activeChapters.Add(opened);
                added.Add(opened);
            }
            return added;
        }

        /// <summary>
        /// The day's reward: the LoginRewardData row at the streak (the client's index of the row to
        /// claim) names a RewardData reward; after the last row the streak starts again.
        /// </summary>
        static object ClaimDailyRewardHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            StartNewDay(_player);
            LoginRecord login = _player.Misc.loginData;
            JArray rows = TitleJson("LoginRewardData") as JArray;
            if (!login.hasUnclaimed || rows == null || rows.Count == 0)
            {
                throw Refuse(PlayFabErrorCode.InvalidParams, "No daily reward to claim.", "Reward");
            }
            RewardRecord reward = NamedReward((string)rows[login.streak % rows.Count]["rewardName"]);
            long now = NowMs();
            login.streak = (login.streak + 1) % rows.Count;
            login.total++;
            login.lastCollectTime = now;
            login.hasUnclaimed = false;
            return new { rewards = Collection(8, GiveReward(_player, reward)) };
        }

        static object MarkAllFTUECompleteHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            _player.Ftue.allComplete = true;
            return new { success = true };
        }

        static object Debug_DeleteAccountHandler(ServerPlayer _player, Dictionary<string, string> _p)
        {
            State.Players.Remove(_player);
            foreach (ServerPlayer other in State.Players)
            {
                other.Friends.Remove(_player.PlayFabId);
                other.FriendRequestsSent.Remove(_player.PlayFabId);
            }
            return new { success = true };
        }
        #endregion

        #region Title data
        /// <summary>A JSON title data value, or null.</summary>
        static JToken TitleJson(string _key)
        {
            return TitleData.TryGetValue(_key, out string value) && !string.IsNullOrEmpty(value) ? JToken.Parse(value) : null;
        }

        /// <summary>The rows after the header of a CSV title data value, as the client reads them (MeldaRia.CSV).</summary>
        static List<string[]> ReadCSV(string _key)
        {
            TitleData.TryGetValue(_key, out string text);
            return MeldaRia.CSV.PopulateFromCSV(text, true);
        }

        static int Int(string[] _row, int _column)
        {
            return _column < _row.Length && int.TryParse(_row[_column].Trim(), out int value) ? value : 0;
        }

        /// <summary>
        /// The progress that completes this level of an achievement, as the client counts it: the
        /// AchievementData's initialProgress row, then base^(level + exponent) + addition with its last
        /// progressValueAccuracy digits zeroed.
        /// </summary>
        static int AchievementRequirement(JToken _data, int _level)
        {
            JArray initial = _data["initialProgress"] as JArray;
            if (initial != null && _level < initial.Count)
            {
                return (int)initial[_level];
            }
            int value = (int)(Math.Pow((double)_data["requirementBase"], _level + (double)_data["requirementExponent"]) + (double)_data["requirementAddition"]);
            return HatchiUtils.ZeroOutInt(value, (int)_data["progressValueAccuracy"]);
        }

        /// <summary>A level track of LevelData ("Player", "Minigame&lt;type&gt;"): entry n holds the XP to pass level n.</summary>
        static List<JToken> LevelTrack(string _track)
        {
            JToken track = TitleJson("LevelData")?[_track];
            return track == null ? new List<JToken>() : track.Children().ToList();
        }

        static List<int> LevelXPRequirements()
        {
            return LevelTrack("Player").Select(l => (int)l["xpRequired"]).ToList();
        }

        static RewardRecord NamedReward(string _name)
        {
            JToken reward = _name == null ? null : TitleJson("RewardData")?[_name];
            return reward == null ? new RewardRecord() : reward.ToObject<RewardRecord>();
        }

        /// <summary>The entry of a title data object keyed by an enum of the game (by member name or number).</summary>
        static JToken EnumKeyed(JToken _table, Type _enum, int _value)
        {
            if (!(_table is JObject table)) return null;
            JToken byNumber = table[_value.ToString()];
            if (byNumber != null) return byNumber;
            string name = Enum.GetName(_enum, _value);
            return name == null ? null : table[name];
        }
        #endregion
    }
}
