// Stand-in for the game's server (PlayFab title + CloudScript), run in-process: accounts, player data,
// inventory, currencies and the saved world of every player in ONE JSON file under
// Application.persistentDataPath (PlayFabServer.json), loaded when first needed and saved after each
// change; the catalog and title data come from plain data files in AppContext.BaseDirectory + "PlayFabData/".
// The CloudScript functions are in CloudScriptHandlers.cs and ProcessEvents.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab.Server
{
    public static partial class PlayFabServerStandIn
    {
        /// <summary>A failed call: the PlayFabError the client API hands to the error callback.</summary>
        public class Failure : Exception
        {
            public PlayFabError Error;
            public Failure(PlayFabErrorCode _code, string _message) : base(_message) { Error = new PlayFabError(_code, _message); }
        }

        /// <summary>Folder of Catalog.json and TitleData.json.</summary>
        public static string DataFolder = Path.Combine(AppContext.BaseDirectory, "PlayFabData");

        public static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayFabServer.json"); } }

        class ServerFile
        {
            public List<ServerPlayer> Players = new List<ServerPlayer>();
        }

        class CatalogFile
        {
            public Dictionary<string, int> InitialDeposit = new Dictionary<string, int>();
            public List<CatalogItem> Catalog = new List<CatalogItem>();
        }

        static ServerFile state;
        static string statePath;
        static CatalogFile catalog;
        static Dictionary<string, string> titleData;
        static readonly System.Random random = new System.Random();

        // The demo world the title screen offers (its ids are the ones the client holds).
        const string demoWorldId = "YOUR_DEMO_WORLD_ID";
        const string demoPassword = "YOUR_ACCOUNT_PASSWORD";
        const string demoPlayFabId = "YOUR_DEMO_PLAYFAB_ID";

        // The code-test app's account (the ids UI_TestApp signs in with).
        const string testAppWorldId = "CODETESTAPP";
        const string testAppPassword = "TEST_APP_PASSWORD";

        #region Test hooks
        /// <summary>Test hook: the stored player of this world, or null.</summary>
        public static ServerPlayer FindPlayer(string _worldId)
        {
            return State.Players.FirstOrDefault(p => p.WorldId == _worldId);
        }

        /// <summary>Test hook: gives the player VIP status, as a toy code would.</summary>
        public static void GrantVip(string _worldId)
        {
            ServerPlayer player = FindPlayer(_worldId);
            player.Profile.vipStatus = 1;
            Save();
        }

        /// <summary>Test hook: grants a real-money item as a validated purchase would (bundles give their contents).</summary>
        public static void GrantPaidPurchase(string _worldId, string _itemId)
        {
            ServerPlayer player = FindPlayer(_worldId);
            GrantItemOrBundle(player, _itemId, new RewardOut());
            Save();
        }

        /// <summary>Test hook: forgets what was loaded, so the file (or another persistentDataPath) is read again.</summary>
        public static void Reload()
        {
            state = null;
            catalog = null;
            titleData = null;
        }
        #endregion

        #region Storage
        static ServerFile State
        {
            get
            {
                if (state == null || statePath != FilePath)
                {
                    statePath = FilePath;
                    state = File.Exists(statePath) ? JsonConvert.DeserializeObject<ServerFile>(File.ReadAllText(statePath)) : new ServerFile();
                    if (!state.Players.Any(p => p.WorldId == demoWorldId))
                    {
                        ServerPlayer demo = NewPlayer(demoWorldId, demoPassword, "DEMOWORLD");
                        demo.PlayFabId = demoPlayFabId;
                        demo.Level.level = 29;
                        demo.Level.levelForDisplaying = "30";
                        demo.Statistics["PlayerLevel"] = 29;
                        state.Players.Add(demo);
                    }
                    if (!state.Players.Any(p => p.WorldId == testAppWorldId))
                    {
                        state.Players.Add(NewPlayer(testAppWorldId, testAppPassword, "CODETESTAPP"));
                    }
                }
                return state;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(State, Formatting.Indented));
        }

        static CatalogFile CatalogData
        {
            get
            {
                if (catalog == null)
                {
                    string path = Path.Combine(DataFolder, "Catalog.json");
                    catalog = File.Exists(path) ? JsonConvert.DeserializeObject<CatalogFile>(File.ReadAllText(path)) : new CatalogFile();
                }
                return catalog;
            }
        }

        static List<CatalogItem> Catalog { get { return CatalogData.Catalog; } }

        /// <summary>The title data file as key -> value (empty when the file is not there).</summary>
        static Dictionary<string, string> TitleData
        {
            get
            {
                if (titleData == null)
                {
                    string path = Path.Combine(DataFolder, "TitleData.json");
                    titleData = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return titleData;
            }
        }

        static CatalogItem FindCatalogItem(string _itemId)
        {
            return Catalog.FirstOrDefault(c => c.ItemId == _itemId);
        }

        static Dictionary<string, string> CustomData(CatalogItem _item)
        {
            return string.IsNullOrEmpty(_item.CustomData) ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(_item.CustomData);
        }

        static ServerPlayer PlayerById(string _playFabId)
        {
            ServerPlayer player = State.Players.FirstOrDefault(p => p.PlayFabId == _playFabId);
            if (player == null)
            {
                throw new Failure(PlayFabErrorCode.AccountNotFound, "No player " + _playFabId + ".");
            }
            return player;
        }

        /// <summary>The signed-in player making a call: the time since their last call of this session is play time.</summary>
        static ServerPlayer Caller(string _playFabId)
        {
            ServerPlayer player = PlayerById(_playFabId);
            long now = DateTime.UtcNow.Ticks;
            if (player.LastCall > 0) player.PlayTime += now - player.LastCall;
            player.LastCall = now;
            return player;
        }

        /// <summary>The catalog's real-money price of an item, in US cents ("RM"), or null.</summary>
        internal static uint? RealMoneyPrice(string _itemId)
        {
            CatalogItem item = FindCatalogItem(_itemId);
            return item?.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.TryGetValue("RM", out uint cents) ? cents : (uint?)null;
        }
        #endregion

        #region Client API calls
        internal static LoginResult Login(LoginWithPlayFabRequest _request, out string _signedIn)
        {
            ServerPlayer player = FindPlayer(_request.Username);
            if (player == null)
            {
                throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found.");
            }
            if (player.Password != _request.Password)
            {
                throw new Failure(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password.");
            }
            // A new session starts: the time since the last one's last call is not play time.
            player.LastCall = DateTime.UtcNow.Ticks;
            Save();
            _signedIn = player.PlayFabId;
            return new LoginResult
            {
                PlayFabId = player.PlayFabId,
                InfoResultPayload = new GetPlayerCombinedInfoResultPayload
                {
                    PlayerProfile = Profile(player),
                    UserReadOnlyData = Records(ReadOnlyData(player)),
                },
            };
        }

        internal static RegisterPlayFabUserResult Register(RegisterPlayFabUserRequest _request, out string _signedIn)
        {
            if (string.IsNullOrEmpty(_request.Username) || string.IsNullOrEmpty(_request.Password))
            {
                throw new Failure(PlayFabErrorCode.InvalidParams, "Username and password are required.");
            }
            if (FindPlayer(_request.Username) != null)
            {
                throw new Failure(PlayFabErrorCode.UsernameNotAvailable, "Username not available.");
            }
            ServerPlayer player = NewPlayer(_request.Username, _request.Password, _request.DisplayName);
            State.Players.Add(player);
            Save();
            _signedIn = player.PlayFabId;
            return new RegisterPlayFabUserResult();
        }

        static ServerPlayer NewPlayer(string _worldId, string _password, string _displayName)
        {
            ServerPlayer player = new ServerPlayer
            {
                WorldId = _worldId,
                Password = _password,
                DisplayName = _displayName,
                PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(),
            };
            player.Misc.friendCode = NewFriendCode();
            player.Misc.loginData.hasUnclaimed = true;
            player.Statistics["PlayerLevel"] = 0;
            // The starting balances of the catalog file's InitialDeposit.
            foreach (KeyValuePair<string, int> deposit in CatalogData.InitialDeposit)
            {
                player.VirtualCurrency[deposit.Key] = deposit.Value;
            }
            return player;
        }

        static string NewFriendCode()
        {
            string code;
            do
            {
                code = random.Next(100000, 999999).ToString() + random.Next(1000, 9999).ToString();
            }
            while (state != null && state.Players.Any(p => p.Misc.friendCode == code));
            return code;
        }

        internal static UpdateUserDataResult UpdateUserData(string _playFabId, UpdateUserDataRequest _request)
        {
            ServerPlayer player = Caller(_playFabId);
            foreach (KeyValuePair<string, string> pair in _request.Data)
            {
                if (pair.Value == null) player.UserData.Remove(pair.Key);
                else player.UserData[pair.Key] = pair.Value;
            }
            Save();
            return new UpdateUserDataResult();
        }

        internal static GetUserDataResult GetUserReadOnlyData(string _playFabId, GetUserDataRequest _request)
        {
            Caller(_playFabId);
            ServerPlayer player = PlayerById(string.IsNullOrEmpty(_request.PlayFabId) ? _playFabId : _request.PlayFabId);
            Dictionary<string, string> data = ReadOnlyData(player);
            if (_request.Keys != null)
            {
                data = data.Where(d => _request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value);
            }
            return new GetUserDataResult { Data = Records(data) };
        }

        /// <summary>The stand-in has no stores: a store lists nothing.</summary>
        internal static GetStoreItemsResult GetStoreItems(GetStoreItemsRequest _request)
        {
            return new GetStoreItemsResult { Store = new List<CatalogItem>() };
        }

        /// <summary>Receipts are proof of a real payment: none is ever accepted here.</summary>
        internal static Failure ReceiptRefused()
        {
            return new Failure(PlayFabErrorCode.InvalidReceipt, "Receipt could not be validated.");
        }

        static bool acceptNextReceipt;

        /// <summary>Test hook: the next Google Play receipt is taken as paid (a test's own purchase).</summary>
        public static void TestAcceptNextReceipt()
        {
            acceptNextReceipt = true;
        }

        /// <summary>
        /// Refused, but for the receipt a test's own call marked as paid: then, as PlayFab does, the
        /// catalog item of the receipt's product is granted.
        /// </summary>
        internal static ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(string _playFabId, ValidateGooglePlayPurchaseRequest _request)
        {
            if (!acceptNextReceipt)
            {
                throw ReceiptRefused();
            }
            acceptNextReceipt = false;
            GrantItemOrBundle(Caller(_playFabId), (string)JObject.Parse(_request.ReceiptJson)["productId"], new RewardOut());
            Save();
            return new ValidateGooglePlayPurchaseResult();
        }
        #endregion

        #region Player views
        /// <summary>
        /// The read-only data the client gets. Keys: PlayerLevels {"Player": {level, xp, levelForDisplaying}},
        /// PlacedCounts {instanceId: n}, miscData, achievements {type: {...}}, goals {activeChapters,
        /// claimedChapters}, profileData (ProfilePlayerData), FTUE {bookmarks, allComplete}, upgradesAndMoney,
        /// playTime (ticks).
        /// </summary>
        static Dictionary<string, string> ReadOnlyData(ServerPlayer _player)
        {
            return new Dictionary<string, string>
            {
                { "PlayerLevels", JsonConvert.SerializeObject(new Dictionary<string, LevelRecord> { { "Player", _player.Level } }) },
                { "PlacedCounts", JsonConvert.SerializeObject(_player.PlacedCounts) },
                { "miscData", JsonConvert.SerializeObject(_player.Misc) },
                { "achievements", JsonConvert.SerializeObject(_player.Achievements) },
                { "goals", JsonConvert.SerializeObject(_player.Goals) },
                { "profileData", JsonConvert.SerializeObject(_player.Profile) },
                { "FTUE", JsonConvert.SerializeObject(_player.Ftue) },
                { "upgradesAndMoney", UpgradesAndMoney(_player) },
                { "playTime", _player.PlayTime.ToString() },
            };
        }

        static string UpgradesAndMoney(ServerPlayer _player)
        {
            return JsonConvert.SerializeObject(new { upgrades = _player.Upgrades, moneyGenerators = _player.MoneyGenerators });
        }

        static Dictionary<string, UserDataRecord> Records(Dictionary<string, string> _data)
        {
            return _data.ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value });
        }

        static PlayerProfileModel Profile(ServerPlayer _player)
        {
            return new PlayerProfileModel
            {
                PlayerId = _player.PlayFabId,
                DisplayName = _player.DisplayName,
                Statistics = _player.Statistics.Select(s => new StatisticModel { Name = s.Key, Value = s.Value }).ToList(),
            };
        }
        #endregion

        #region Currency, items, XP and rewards
        static int Balance(ServerPlayer _player, string _code)
        {
            return _player.VirtualCurrency.TryGetValue(_code, out int amount) ? amount : 0;
        }

        /// <summary>Adds (or with a negative amount takes) currency; false, and nothing changed, if funds are short.</summary>
        static bool TryAddCurrency(ServerPlayer _player, string _code, int _amount)
        {
            if (_code != "CO" && _code != "GE") return false;
            int balance = Balance(_player, _code);
            if (balance + _amount < 0) return false;
            _player.VirtualCurrency[_code] = balance + _amount;
            return true;
        }

        /// <summary>Adds items to the inventory: stackable items top up one instance, others get one instance each.</summary>
        static List<ItemInstance> GrantItem(ServerPlayer _player, CatalogItem _item, int _count)
        {
            List<ItemInstance> granted = new List<ItemInstance>();
            int usesEach = _item.Consumable != null && _item.Consumable.UsageCount.HasValue ? (int)_item.Consumable.UsageCount.Value : 1;
            if (_item.IsStackable)
            {
                ItemInstance stack = _player.Inventory.FirstOrDefault(i => i.ItemId == _item.ItemId);
                if (stack == null)
                {
                    stack = NewInstance(_player, _item, 0);
                    _player.Inventory.Add(stack);
                }
                stack.RemainingUses = (stack.RemainingUses ?? 0) + usesEach * _count;
                stack.UsesIncrementedBy = usesEach * _count;
                granted.Add(stack);
                return granted;
            }
            for (int i = 0; i < _count; i++)
            {
                ItemInstance instance = NewInstance(_player, _item, _item.Consumable != null ? usesEach : (int?)null);
                _player.Inventory.Add(instance);
                granted.Add(instance);
            }
            return granted;
        }

        static ItemInstance NewInstance(ServerPlayer _player, CatalogItem _item, int? _uses)
        {
            return new ItemInstance
            {
                ItemId = _item.ItemId,
                ItemInstanceId = _player.PlayFabId + "-" + (_player.NextInstanceId++),
                ItemClass = _item.ItemClass,
                CatalogVersion = _item.CatalogVersion,
                DisplayName = _item.DisplayName,
                PurchaseDate = DateTime.UtcNow,
                RemainingUses = _uses,
                CustomData = new Dictionary<string, string>(),
            };
        }

        /// <summary>What a reward gives, in the client's RewardResult shape {xp, coins, gems, items}.</summary>
        class RewardOut
        {
            public int xp;
            public int coins;
            public int gems;
            public List<ItemInstance> items = new List<ItemInstance>();
        }

        /// <summary>Grants an item; a bundle grants its items and currencies instead. Adds what was given to _reward.</summary>
        static void GrantItemOrBundle(ServerPlayer _player, string _itemId, RewardOut _reward)
        {
            CatalogItem item = FindCatalogItem(_itemId);
            if (item == null)
            {
                throw new Failure(PlayFabErrorCode.ItemNotFound, "No catalog item " + _itemId + ".");
            }
            if (item.Bundle == null)
            {
                _reward.items.AddRange(GrantItem(_player, item, 1));
                return;
            }
            foreach (string bundled in item.Bundle.BundledItems ?? new List<string>())
            {
                GrantItemOrBundle(_player, bundled, _reward);
            }
            if (item.Bundle.BundledVirtualCurrencies != null)
            {
                foreach (KeyValuePair<string, uint> currency in item.Bundle.BundledVirtualCurrencies)
                {
                    TryAddCurrency(_player, currency.Key, (int)currency.Value);
                    if (currency.Key == "CO") _reward.coins += (int)currency.Value;
                    if (currency.Key == "GE") _reward.gems += (int)currency.Value;
                }
            }
        }

        /// <summary>Gives a RewardRequest-shaped reward (a gift, a named title reward) and says what it gave.</summary>
        static RewardOut GiveReward(ServerPlayer _player, RewardRecord _reward)
        {
            RewardOut given = new RewardOut { xp = _reward.xp, coins = _reward.coins, gems = _reward.gems };
            TryAddCurrency(_player, "CO", _reward.coins);
            TryAddCurrency(_player, "GE", _reward.gems);
            AddXP(_player, _reward.xp);
            foreach (string itemId in _reward.items ?? new List<string>())
            {
                GrantItemOrBundle(_player, itemId, given);
            }
            return given;
        }

        /// <summary>A RewardCollection: {rewards: {reason: [RewardResult]}}.</summary>
        static object Collection(int _reason, params RewardOut[] _rewards)
        {
            return new { rewards = new Dictionary<string, List<RewardOut>> { { _reason.ToString(), _rewards.ToList() } } };
        }

        /// <summary>Adds XP; while it reaches the current level's xpRequired (LevelData "Player") the level goes up and that XP is used.</summary>
        static void AddXP(ServerPlayer _player, int _xp)
        {
            if (_xp == 0) return;
            _player.Level.xp += _xp;
            List<int> required = LevelXPRequirements();
            while (_player.Level.level < required.Count && _player.Level.xp >= required[_player.Level.level])
            {
                _player.Level.xp -= required[_player.Level.level];
                _player.Level.level++;
            }
            _player.Level.levelForDisplaying = (_player.Level.level + 1).ToString();
            _player.Statistics["PlayerLevel"] = _player.Level.level;
        }

        static long NowMs()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
        #endregion
    }
}
