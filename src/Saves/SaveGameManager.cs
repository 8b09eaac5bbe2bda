/*
 * Saves the game to a file under the app's persistent data path and reads it back. SaveGame turns
 * each Player into a PlayerSaveGameData record of plain values and parallel arrays. It adds week
 * interaction data only in competitive games, puts a version line before the JsonUtility output,
 * and passes the text through Wolfenstein3D.Blazkowicz before writing. LoadGame reads only the
 * manual save, strips the header, deserializes the record and caches its player records.
 * GetPlayers must follow it; it turns those records into Player objects through LevelManager
 * lookups and then clears the cache. BinarySerialization is a separate pair of helpers that write
 * and read any object as plain JSON text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Educations;
using Items;
using Level;
using Network.NetworkData;
using Players;
using Pets;
using Types;
using UnityEngine;
using Utils;
using Random = UnityEngine.Random;

namespace Saves
{
    /// <summary>
    /// An instance holds the save folder and, between LoadGame and GetPlayers, the loaded player
    /// records; its other methods keep no state of their own.
    /// </summary>
    public class SaveGameManager
    {
        /// <summary>
        /// Written into the first line of every save, giving "{1}" for this value; loading reads
        /// that line but builds the game only from the JSON after it.
        /// </summary>
        const int CurrentVersion = 1;

        const string Key = "YOUR_KEY_HERE";
        /// <summary>
        /// The file names are fixed, so each save overwrites the previous file of the same kind
        /// rather than adding a new slot.
        /// </summary>
        const string SaveFileName = "Game_000.sav";
        const string AutoSaveFileName = "Auto_000.sav";
        
        /// <summary>
        /// Set once in the constructor; every save and load path is built by combining it with one
        /// of the file names above.
        /// </summary>
        private readonly string _path;
        
        /// <summary>
        /// Filled by a LoadGame that finds players, then read and cleared by GetPlayers; null
        /// before the first load and after each GetPlayers.
        /// </summary>
        private PlayerSaveGameData[] _players;

        public SaveGameManager()
        {
            _path = Application.persistentDataPath;
        }

        /// <summary>
        /// Builds the whole save record and writes it, replacing Auto_000.sav when autoSave is true
        /// and Game_000.sav otherwise. levelManager and gameStateData.Players must be non-null, and
        /// any IO or serialization error propagates to the caller.
        /// </summary>
        public void SaveGame(LevelManager levelManager, GameStateData gameStateData, bool autoSave = false)
        {
            Debug.Log("OK " + _path);

            // Creating the folder when it is absent keeps the later File.WriteAllText from failing
            // on a missing directory.
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
                Debug.Log("Create directory");
            }
            
            // Players are converted in list order, so record i in the file is
            // gameStateData.Players[i], and GetPlayers later rebuilds them in that same order.
            int playerCount = gameStateData.Players.Count;
            PlayerSaveGameData[] playerSaveGameData = new PlayerSaveGameData[playerCount];
            for (int i = 0; i < playerCount; i++)
            {
                playerSaveGameData[i] = ConvertPlayerToSaveGameData(gameStateData.Players[i]);
            }
            
            var interactionManager = levelManager.InteractionManager;
            InteractionSaveData currentWeekData;
            InteractionSaveData nextWeekData;
            // Week interaction data is stored only for competitive games; otherwise both fields
            // are saved as null. CreateInteractionData reads its argument without a null check, so
            // code that loads these fields must check them first.
            if(gameStateData.Competitive)
            {
                currentWeekData = CreateInteractionSaveData(interactionManager._currentWeekData);
                nextWeekData = CreateInteractionSaveData(interactionManager._nextWeekData);
            }
            else
            {
                currentWeekData = null;
                nextWeekData = null;
            }

            // Players must be set on the record before it is written, because LoadGame treats a
            // file whose Players is null as no save at all.
            SaveGameData content = new SaveGameData(CurrentVersion, gameStateData);
            content.Players = playerSaveGameData;
            content.CurrentWeekData = currentWeekData;
            content.NextWeekData = nextWeekData;

            // For example, with autoSave false the target is the persistent data path combined
            // with Game_000.sav, so a manual save never touches the autosave file.
            string fullPath = Path.Combine(_path, autoSave ? AutoSaveFileName : SaveFileName);
            ConvertToSaveFile(content, fullPath);
        }

        /// <summary>
        /// Always reads the manual save file, never the autosave. It returns null when there is no
        /// such file or it holds no player array. On success it caches the raw player records for
        /// GetPlayers.
        /// </summary>
        public GameStateData LoadGame(LevelManager levelManager)
        {
            string path = Path.Combine(_path, SaveFileName);
            SaveGameData content = File.Exists(path) ? LoadSaveFile(path) : null;

            if (content?.Players == null)
            {
                return null;
            }
            
            _players = content.Players;
            return new GameStateData(content);
        }

        /// <summary>
        /// Must be called after a LoadGame that returned non-null, since it reads the cached
        /// records. It clears them at the end, so a second call needs another LoadGame first. Each
        /// record is rebuilt against levelManager, whose managers must already hold the jobs,
        /// items, educations, pets and missions the records refer to.
        /// </summary>
        public List<Player> GetPlayers(LevelManager levelManager)
        {
            List<Player> playerList = new List<Player>(_players.Length);
            
            foreach (var playerData in _players)
            {
                var player = ConvertSaveGameDataToPlayer(playerData, levelManager);
                playerList.Add(player);
            }

            // Clearing the cache makes the conversion happen once per load.
            _players = null;
            return playerList;
        }

        /// <summary>
        /// The text written is a version line followed by the JsonUtility JSON of the record, and
        /// the whole text then goes through Wolfenstein3D.Blazkowicz. For version 1 the text before
        /// that step is "{1}\n" and then the JSON. LoadSaveFile applies the same call to the file
        /// contents, so reading a save back depends on that call reversing its own output.
        /// </summary>
        private static void ConvertToSaveFile(SaveGameData saveGameData, string path)
        {
            string versionHeader = "{" + CurrentVersion + "}\n";
            
            string json = JsonUtility.ToJson(saveGameData);
            json = versionHeader + json;
            json = Wolfenstein3D.Blazkowicz(json);
            
            Debug.Log(path);
            
            // The exception is printed to the console and rethrown, so a failed write still
            // reaches SaveGame's caller.
            try{File.WriteAllText(path, json);}
            catch (System.Exception e){
                System.Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Reverses ConvertToSaveFile: it passes the file text through Wolfenstein3D.Blazkowicz,
        /// splits off the first line as the version header and deserializes the rest.
        /// File.ReadAllText throws on a missing file, which is why LoadGame checks that the file
        /// exists first.
        /// </summary>
        private static SaveGameData LoadSaveFile(string path)
        {
            string dataAsJson = Wolfenstein3D.Blazkowicz(File.ReadAllText(path));
            
            StringReader reader = new StringReader(dataAsJson);
            
            // The header must be removed before parsing because it is not JSON. Dropping the
            // braces and trimming turns "{1}" into "1"; on empty text ReadLine returns null and
            // first stays null.
            string first = reader.ReadLine()?.Replace("}", "").Replace("{", "").Trim();

            string all = reader.ReadToEnd();
            reader.Close();

            int version;
            // TryParse does not throw; it leaves version at 0 when the header is missing or not a
            // number.
            int.TryParse(first, out version);
            
            // Everything after the first line is parsed as one SaveGameData object. A parse
            // failure is printed and rethrown to LoadGame's caller.
            try{return JsonUtility.FromJson<SaveGameData>(all);}
            catch (System.Exception e){
                System.Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Builds a new Player and copies each saved field into it. Stored ints are cast back to
        /// enums, and stored ids are turned back into objects through levelManager's managers. Each
        /// group of parallel arrays is walked by the length of its first array, so its companion
        /// arrays, such as DegreesFinished, must be at least as long. A null first array skips the
        /// group, which matches the save side writing most empty collections as null.
        /// </summary>
        private static Player ConvertSaveGameDataToPlayer(PlayerSaveGameData data, LevelManager levelManager)
        {
            Player player = new Player();

            player.Id = data.Id;
            player.NickName = data.NickName;
            player.Order = data.Order;
            player.Name = data.Name;
            // Enums are stored as their int values, so this cast gives the same member back only
            // while the enum's numbers stay the same between saving and loading.
            player.AvatarType = (AvatarType)data.AvatarType;

            player.HasEaten = data.HasEaten;

            player.Wallet.SetFunds(data.Cash);
            player.BankDeposit = data.BankDeposit;
            player.LoanDept = data.LoanDept;
            player.LotteryTickets = data.LotteryTickets;
            player.CurrentLocation = (BuildingType)data.CurrentLocation;
            // 0 is the value the save side writes when the player had no culture item, so it maps
            // back to null instead of being looked up.
            if (data.CurrentCulture == 0)
            {
                player.CurrentCulture = null;
            }
            else
            {
                player.CurrentCulture = levelManager.ItemManager.GetCultureItem(data.CurrentCulture);
            }
            player.TimePiece.SetTime(data.TimeLeft);
            player.Happiness.SetScore(data.Happiness);
            player.Health.SetScore(data.Health);
            player.Clothes.SetClothesState((ClothesType)data.Clothes, data.ClothesDeterioration, data.WeeksNaked);

            // The record holds only the job id and the apartment's building type; the objects come
            // from the managers. The save side reads both without null checks, so a saved player
            // always had a job and an apartment.
            player.CurrentJob = levelManager.JobManager.GetJob(data.Job);
            player.CurrentApartment = levelManager.BuildingManager.GetApartment((BuildingType)data.Apartment);

            if (data.Degrees != null)
            {
                int length = data.Degrees.Length;
                for (int i = 0; i < length; i++)
                {
                    // The education type selects the Education; Finished and Progress come from
                    // the arrays at the same index i.
                    Degree degree = new Degree(levelManager.EducationManager.GetEducationForType((EducationType)data.Degrees[i]))
                    {
                        Finished = data.DegreesFinished[i], 
                        Progress = data.DegreesProgressed[i]
                    };
                    player.Educations.Add(degree);
                }
            }

            if (data.Appliances != null)
            {
                int appliancesCount = data.Appliances.Length;
                for (int i = 0; i < appliancesCount; i++)
                {
                    player.Appliances.Add(levelManager.ItemManager.GetApartmentItem(data.Appliances[i]));
                }
            }

            if (data.FoodStorageId != null)
            {
                int foodStorageCount = data.FoodStorageId.Length;
                for (int i = 0; i < foodStorageCount; i++)
                {
                    // Food is re-added one item at a time with its stored health effect, in the
                    // order it was saved.
                    player.FoodStorage.AddOne(data.FoodStorageId[i], data.FoodStorageHealthEffects[i]);
                }
            }

            // The fridge flag is restored even when the stored food list was null.
            player.FoodStorage.HasFridge = data.HasRefrigerator;

            if (data.InvestmentId != null)
            {
                int investmentCount = data.InvestmentId.Length;
                for (int i = 0; i < investmentCount; i++)
                {
                    // The constructor takes id, week, price and return time in that order, reading
                    // each from the array of the same name at index i.
                    Investments.Investment investment = new Investments.Investment(
                        data.InvestmentId[i],
                        data.InvestmentWeek[i],
                        data.InvestmentPrice[i],
                        data.InvestmentReturnTime[i]);
                    player.PlayerInvestments.Add(investment);
                }
            }

            if (data.Sales != null)
            {
                foreach (var saleId in data.Sales)
                {
                    player.Sales.Add(saleId);
                }
            }

            if (data.UnavailableJobs != null)
            {
                foreach (var jobId in data.UnavailableJobs)
                {
                    player.UnavailableJobIds.Add(jobId);
                }
            }

            player.Inventory.CurrentTransport = (TransportationType)data.Transport;
            player.Inventory.CurrentPhone = (VexPhoneType)data.Phone;

            player.Sickness.AteRottenFood = data.AteRottenFood;
            // The record has no separate field for this flag; it is restored from the same
            // HasEaten value as the player's own flag.
            player.Sickness.HasEaten = data.HasEaten;
            player.Sickness.IsStressed = data.IsStressed;
            player.Sickness.IsHungry = data.IsHungry;

            player.ExtraAccumulatedHealth = data.ExtraAccumulatedHealth;
            player.PlagueLevel = data.PlagueLevel;

            player.WorkoutCount = data.WorkoutCount;
            player.HexBoughtCount = data.HexBoughtCount;

            player.Stress.Level = data.StressLevel;
            player.Stress.Relaxed = data.StressRelaxed;
            player.Stress.Exercised = data.StressExercised;
            player.Stress.Cultured = data.StressCultured;
            player.Stress.Medicated = data.StressMedicated;

            player.Rent.SetDueRent(data.DueRent);
            player.Rent.SetOwedRent(data.OwedRent);

            player.JobExperience.SetXp(data.JobXp);

            player.WorkedThisRound = data.WorkedThisRound;
            player.SkippedWorkCount = data.SkippedWorkCount;

            player.IsHuman = data.IsHuman;
            player.IsMe = data.IsMe;
            player.IsHost = data.IsHost;
            player.IsReady = data.IsReady;

            // Each weekend card is rebuilt from seven parallel arrays at index i, so cards return
            // in the order the stack was saved.
            if (data.WeekendCardId != null)
            {
                int cardStackCount = data.WeekendCardId.Length;
                for (int i = 0; i < cardStackCount; i++)
                {
                    PlayerWeekData.CardData cardData = new PlayerWeekData.CardData();
                    cardData.Id = data.WeekendCardId[i];
                    cardData.Cash = data.WeekendCardCash[i];
                    cardData.Health = data.WeekendCardHealth[i];
                    cardData.Happy = data.WeekendCardHappy[i];
                    cardData.Time = data.WeekendCardTime[i];
                    cardData.Special = data.WeekendCardSpecial[i];
                    cardData.Special2 = data.WeekendCardSpecial2[i];

                    player.WeekendStack.Add(cardData);
                }
            }

            if (data.EatenItemsId != null)
            {
                int count = data.EatenItemsId.Length;
                for (int i = 0; i < count; i++)
                {
                    // Eaten items are re-added as EdibleItem values pairing each id with the
                    // health effect at the same index.
                    player.EatenItems.Add(new FoodStorage.EdibleItem(data.EatenItemsId[i], data.EatenItemsHealthEffect[i]));
                }
            }

            // The maximums hold for a pet bought later too. A pet id of 0 means no pet, and the
            // other pet fields are left at their defaults. Any other id is used directly as an
            // index into PetInfos, so it must lie within that collection's range.
            player.CurrentPet.MaxHappiness = data.PetMaxHappiness;
            player.CurrentPet.MaxHealth = data.PetMaxHealth;
            if (data.PetId != 0)
            {
                PetManager.PetInfo petInfo = levelManager.PetManager.PetInfos[data.PetId];
                    
                player.CurrentPet.SetPetInfo(petInfo);
                player.CurrentPet.SawOwner = data.PetSawOwner;
                player.CurrentPet.WasPet = data.PetWasPet;
                player.CurrentPet.IsHungry = data.PetIsHungry;
                player.CurrentPet.IsAlive = data.PetIsAlive;
                player.CurrentPet.JustDied = data.PetJustDied;
                player.CurrentPet.HasKilledPet = data.PetHasKilledPet;
                player.CurrentPet.WellBeingLevel = data.PetWellBeingLevel;
                player.CurrentPet.CurrentHappiness = data.PetCurrentHappiness;
                player.CurrentPet.CurrentHealth = data.PetCurrentHealth;
                    
                if (data.PetFood != null)
                {
                    foreach (var food in data.PetFood)
                    {
                        player.CurrentPet.FoodQueue.Enqueue(food);
                    }
                }
                // FoodCount is derived from the rebuilt queue rather than stored, so it equals the
                // number of PetFood entries restored, or the existing queue count when PetFood is
                // null.
                player.CurrentPet.FoodCount = player.CurrentPet.FoodQueue.Count;
            }

            if (data.MissionId != null)
            {
                int missionCount = data.MissionId.Length;
                for (int i = 0; i < missionCount; i++)
                {
                    Missions.PlayerMission mission =
                        new Missions.PlayerMission(levelManager.MissionManager.GetMission(data.MissionId[i]));
                    mission.Value = data.MissionValue[i];
                    // Missions are keyed by the Id of the rebuilt mission; Dictionary.Add throws
                    // if two records produce the same Id.
                    player.Missions.Add(mission.Id, mission);
                }
            }
            
            if (data.TimeUsedToStudyInWeekId != null)
            {
                int count = data.TimeUsedToStudyInWeekId.Length;
                for (int i = 0; i < count; i++)
                {
                    // Dictionary.Add throws on a repeated week id; the save side writes each key
                    // once because it copies them from a dictionary.
                    player.ExtraData.TimeUsedToStudyInWeek.Add(data.TimeUsedToStudyInWeekId[i], data.TimeUsedToStudyInWeekValue[i]);
                }
            }
            
            if (data.CultureInWeekId != null)
            {
                int count = data.CultureInWeekId.Length;
                for (int i = 0; i < count; i++)
                {
                    player.ExtraData.CultureInWeek.Add(data.CultureInWeekId[i], data.CultureInWeekValue[i]);
                }
            }
            
            if (data.CultureVisitedInWeek != null)
            {
                foreach (var id in data.CultureVisitedInWeek)
                {
                    player.ExtraData.CultureVisitedInWeek.Add(id);
                }
            }
            
            if (data.BuildingsEntered != null)
            {
                foreach (var id in data.BuildingsEntered)
                {
                    // Stored ints are cast back to BuildingType, reversing the int cast done on
                    // save.
                    player.ExtraData.BuildingsEntered.Add((BuildingType)id);
                }
            }
            
            if (data.AteAtCluckersInWeek != null)
            {
                foreach (var id in data.AteAtCluckersInWeek)
                {
                    player.ExtraData.AteAtCluckersInWeek.Add(id);
                }
            }
            
            if (data.BoughtLottoInWeek != null)
            {
                foreach (var id in data.BoughtLottoInWeek)
                {
                    player.ExtraData.BoughtLottoInWeek.Add(id);
                }
            }
            
            if (data.ClothesTypesBought != null)
            {
                foreach (var id in data.ClothesTypesBought)
                {
                    player.ExtraData.ClothesTypesBought.Add(id);
                }
            }

            // Counters and flags with no collection behind them are copied over directly.
            player.ExtraData.WorkedOutWeeksInRow = data.WorkedOutWeeksInRow;
            player.ExtraData.ForgotToEatCount = data.ForgotToEatCount;
            player.ExtraData.LeastFoodInFridge = data.LeastFoodInFridge;
            player.ExtraData.WorkInRowCount = data.WorkInRowCount;
            player.ExtraData.TotalLotteryTicketsBought = data.TotalLotteryTicketsBought;
            player.ExtraData.LotteryTicketsWeeksInRow = data.LotteryTicketsWeeksInRow;
            player.ExtraData.YogaWeeksInRow = data.YogaWeeksInRow;
            player.ExtraData.HikeCount = data.HikeCount;
            player.ExtraData.SoccerMatchCount = data.SoccerMatchCount;
            player.ExtraData.LowestStressInGame = data.LowestStressInGame;
            player.ExtraData.DidBankDeposit = data.DidBankDeposit;
            player.ExtraData.DidYoga = data.DidYoga;
            player.ExtraData.DidntPayEveryRent = data.DidntPayEveryRent;

            return player;
        }

        /// <summary>
        /// Flattens a Player into a record of ints, bools, strings and arrays that JsonUtility can
        /// serialize. Lists become one array per field, dictionaries become parallel key and value
        /// arrays, enums become ints, and object references become ids. Most empty collections are
        /// written as null rather than as empty arrays. CurrentJob, CurrentApartment and
        /// CurrentPet.Info must be non-null, since their members are read without checks.
        /// </summary>
        private static PlayerSaveGameData ConvertPlayerToSaveGameData(Player player)
        {
            // Appliances
            List<ApartmentItem> appliances = player.Appliances.GetAll();
            // Only the ids are kept; on load each item is looked up again through
            // ItemManager.GetApartmentItem.
            int appliancesCount = appliances.Count;
            int[] appliancesIds = null;
            if (appliancesCount > 0)
            {
                appliancesIds = new int[appliancesCount];
                for (int i = 0; i < appliancesCount; i++)
                {
                    appliancesIds[i] = appliances[i].Id;
                }
            }

            // Degrees
            List<Degree> degrees = player.Educations.GetDegrees();
            int degreesCount = degrees.Count;
            int[] degreesEducationTypes = null;
            int[] degreesProgressed = null;
            bool[] degreesFinished = null;
            if (degreesCount > 0)
            {
                degreesEducationTypes = new int[degreesCount];
                degreesProgressed = new int[degreesCount];
                degreesFinished = new bool[degreesCount];
                for (int i = 0; i < degreesCount; i++)
                {
                    Degree degree = degrees[i];
                    // The education type is stored rather than the Education object, and the
                    // progress and finished flag go into their own arrays at the same index i.
                    degreesEducationTypes[i] = (int)degree.Education.Type;
                    degreesProgressed[i] = degree.Progress;
                    degreesFinished[i] = degree.Finished;
                }
            }

            // Food storage
            List<FoodStorage.EdibleItem> foodStorage = player.FoodStorage.GetStorage().ToList();
            // GetStorage is copied with ToList so it can be indexed; each entry gives an id and a
            // health effect at the same position.
            int foodStorageCount = foodStorage.Count;
            int[] foodStorageIds = null;
            int[] foodStorageHealthEffects = null;
            if (foodStorageCount > 0)
            {
                foodStorageIds = new int[foodStorageCount];
                foodStorageHealthEffects = new int[foodStorageCount];
                for (int i = 0; i < foodStorageCount; i++)
                {
                    FoodStorage.EdibleItem edibleItem = foodStorage[i];
                    foodStorageIds[i] = edibleItem.Id;
                    foodStorageHealthEffects[i] = edibleItem.HealthEffect;
                }
            }

            // Experience
            int experience = player.JobExperience.Xp;
            
            // Current culture
            int currentCulture = 0;
            // A missing culture item is written as 0, the value that ConvertSaveGameDataToPlayer
            // turns back into null.
            if (player.CurrentCulture != null)
            {
                currentCulture = player.CurrentCulture.Id;
            }
            
            // Last eaten foods
            List<FoodStorage.EdibleItem> lastEatenFoodsCollection = player.EatenItems.ToList();
            int lastEatenFoodsCount = lastEatenFoodsCollection.Count;
            int[] lastEatenFoodsIds = null;
            int[] lastEatenFoodsHealthEffect = null;
            if (lastEatenFoodsCount > 0)
            {
                lastEatenFoodsIds = new int[lastEatenFoodsCount];
                lastEatenFoodsHealthEffect = new int[lastEatenFoodsCount];
                for (int i = 0; i < lastEatenFoodsCount; i++)
                {
                    FoodStorage.EdibleItem item = lastEatenFoodsCollection[i];
                    lastEatenFoodsIds[i] = item.Id;
                    lastEatenFoodsHealthEffect[i] = item.HealthEffect;
                }
            }
            
            // Investments
            Dictionary<int, Investments.Investment> investments = player.PlayerInvestments.GetAll();
            // Investments come from a dictionary, so the counter i walks Values by hand and writes
            // the four fields of each investment at the same position; the array order is the
            // dictionary's enumeration order.
            int investmentCount = investments.Count;
            int[] investmentIds = null;
            int[] investmentPrice = null;
            int[] investmentWeek = null;
            int[] investmentReturnTime = null;
            if (investmentCount > 0)
            {
                investmentIds = new int[investmentCount];
                investmentPrice = new int[investmentCount];
                investmentWeek = new int[investmentCount];
                investmentReturnTime = new int[investmentCount];
                int i = 0;
                foreach (var investment in investments.Values)
                {
                    investmentIds[i] = investment.Id;
                    investmentPrice[i] = investment.Price;
                    investmentWeek[i] = investment.WeekPurchased;
                    investmentReturnTime[i] = investment.ReturnTime;

                    i++;
                }
            }
            
            // Weekend stack
            List<PlayerWeekData.CardData> weekendStack = player.WeekendStack;
            // The stack is read in list order and split into seven arrays, so all of card k's
            // values sit at index k.
            int cardStackCount = weekendStack.Count;
            int[] weekendStackIds = null;
            int[] weekendStackCash = null;
            int[] weekendStackHealth = null;
            int[] weekendStackHappy = null;
            int[] weekendStackTime = null;
            int[] weekendStackSpecial = null;
            int[] weekendStackSpecial2 = null;
            if (cardStackCount > 0)
            {
                weekendStackIds = new int[cardStackCount];
                weekendStackCash = new int[cardStackCount];
                weekendStackHealth = new int[cardStackCount];
                weekendStackHappy = new int[cardStackCount];
                weekendStackTime = new int[cardStackCount];
                weekendStackSpecial = new int[cardStackCount];
                weekendStackSpecial2 = new int[cardStackCount];
                
                for (int i = 0; i < cardStackCount; i++)
                {
                    PlayerWeekData.CardData cardData = weekendStack[i];
                    weekendStackIds[i] = cardData.Id;
                    weekendStackCash[i] = cardData.Cash;
                    weekendStackHealth[i] = cardData.Health;
                    weekendStackHappy[i] = cardData.Happy;
                    weekendStackTime[i] = cardData.Time;
                    weekendStackSpecial[i] = cardData.Special;
                    weekendStackSpecial2[i] = cardData.Special2;
                    
                }
            }
            
            // Missions
            Dictionary<int, Missions.PlayerMission> missions = player.Missions;
            // Only each mission's id and current Value are stored; the rest of the mission is
            // rebuilt from MissionManager on load.
            int missionCount = missions.Count;
            int[] missionIds = null;
            int[] missionValues = null;
            if (missionCount > 0)
            {
                missionIds = new int[missionCount];
                missionValues = new int[missionCount];
                int i = 0;
                foreach (var mission in missions.Values)
                {
                    missionIds[i] = mission.Id;
                    missionValues[i] = mission.Value;
                    
                    i++;
                }
            }

            // Time spent studying
            Dictionary<int, int> timeSpentStudyingInWeek = player.ExtraData.TimeUsedToStudyInWeek;
            // For example, a dictionary {2: 30, 4: 10} is written as ids [2, 4] and values [30,
            // 10], in enumeration order, and load adds the same pairs back.
            int timeSpentStudyingInWeekCount = timeSpentStudyingInWeek.Count;
            int[] timeSpentStudyingInWeekIds = null;
            int[] timeSpentStudyingInWeekValues = null;
            if (timeSpentStudyingInWeekCount > 0)
            {
                timeSpentStudyingInWeekIds = new int[timeSpentStudyingInWeekCount];
                timeSpentStudyingInWeekValues = new int[timeSpentStudyingInWeekCount];
                int i = 0;
                foreach (var entry in timeSpentStudyingInWeek)
                {
                    timeSpentStudyingInWeekIds[i] = entry.Key;
                    timeSpentStudyingInWeekValues[i] = entry.Value;

                    i++;
                }
            }

            // Food queue
            int[] foodQueue = null;
            // The queue is enumerated from front to back, so enqueuing the array in order on load
            // gives back the same queue order.
            int foodQueueCount = player.CurrentPet.FoodQueue.Count;
            if (foodQueueCount > 0)
            {
                foodQueue = new int[foodQueueCount];
                int i = 0;
                foreach (var food in player.CurrentPet.FoodQueue)
                {
                    foodQueue[i] = food;
                    i++;
                }
            }
            
            // Time spent in culture in week
            int[] timeSpentInCultureInWeekIds = null;
            int[] timeSpentInCultureInWeekValues = null;
            Dictionary<int, int> timeSpentInCultureInWeek = player.ExtraData.CultureInWeek;
            int timeSpentInCultureInWeekCount = timeSpentInCultureInWeek.Count;
            if (timeSpentInCultureInWeekCount > 0)
            {
                timeSpentInCultureInWeekIds = new int[timeSpentInCultureInWeekCount];
                timeSpentInCultureInWeekValues = new int[timeSpentInCultureInWeekCount];
                int i = 0;
                foreach (var entry in timeSpentInCultureInWeek)
                {
                    timeSpentInCultureInWeekIds[i] = entry.Key;
                    timeSpentInCultureInWeekValues[i] = entry.Value;

                    i++;
                }
            }
            
            // Culture in week
            int[] cultureVisitedInWeek = null;
            int[] buildingsEnteredInWeek = null;
            int[] ateAtCluckersInWeek = null;
            int[] boughtLottoInWeek = null;
            int[] clothesTypesBought = null;

            // Collections of plain ints are copied with ToArray only when non-empty; the order is
            // whatever the collection enumerates.
            if (player.ExtraData.CultureVisitedInWeek.Count > 0)
            {
                cultureVisitedInWeek = player.ExtraData.CultureVisitedInWeek.ToArray();
            }
            
            // BuildingsEntered holds BuildingType values, so it is copied to an array and each
            // element is cast to int; for example, a single entry whose numeric value is 3 becomes
            // the array [3].
            int buildingsEnteredCount = player.ExtraData.BuildingsEntered.Count;
            if (buildingsEnteredCount > 0)
            {
                var buildingsEntered = player.ExtraData.BuildingsEntered.ToArray();
                buildingsEnteredInWeek = new int[buildingsEnteredCount];
                for (int i = 0; i < buildingsEnteredCount; i++)
                {
                    buildingsEnteredInWeek[i] = (int)buildingsEntered[i];
                }
            }
            
            if (player.ExtraData.AteAtCluckersInWeek.Count > 0)
            {
                ateAtCluckersInWeek = player.ExtraData.AteAtCluckersInWeek.ToArray();
            }
            
            if (player.ExtraData.BoughtLottoInWeek.Count > 0)
            {
                boughtLottoInWeek = player.ExtraData.BoughtLottoInWeek.ToArray();
            }
            
            if (player.ExtraData.ClothesTypesBought.Count > 0)
            {
                clothesTypesBought = player.ExtraData.ClothesTypesBought.ToArray();
            }
            
            // Sales and UnavailableJobs are always written through ToArray, so they may be empty
            // arrays but never null. PetId comes from CurrentPet.Info, and load treats 0 as no
            // pet, so a player without a pet comes back without one only if that Id is 0.
            return new PlayerSaveGameData
            {
                Id = player.Id,
                NickName = player.NickName,
                Name = player.Name,
                Order = player.Order,
                AvatarType = (int)player.AvatarType,
                
                HasEaten = player.HasEaten,
                EatenItemsId = lastEatenFoodsIds,
                EatenItemsHealthEffect = lastEatenFoodsHealthEffect,
                
                Cash = player.Wallet.Funds,
                BankDeposit = player.BankDeposit,
                LoanDept = player.LoanDept,
                LotteryTickets = player.LotteryTickets,
                CurrentLocation = (int)player.CurrentLocation,
                CurrentCulture = currentCulture,
                TimeLeft = player.TimePiece.TimeLeft,
                Happiness = player.Happiness.Score,
                Health = player.Health.Score,
                Clothes = (int)player.Clothes.Current,
                ClothesDeterioration = player.Clothes.Deterioration,
                WeeksNaked = player.Clothes.WeeksNaked,
                
                Job = player.CurrentJob.Id,
                JobSalary = player.CurrentJob.Salary,
                Apartment = (int)player.CurrentApartment.BuildingType,
                Degrees = degreesEducationTypes,
                DegreesProgressed = degreesProgressed,
                DegreesFinished = degreesFinished,
                Appliances = appliancesIds,
                FoodStorageId = foodStorageIds,
                FoodStorageHealthEffects = foodStorageHealthEffects,
                HasRefrigerator = player.FoodStorage.HasFridge,
                InvestmentId = investmentIds,
                InvestmentPrice = investmentPrice,
                InvestmentWeek = investmentWeek,
                InvestmentReturnTime = investmentReturnTime,
                Sales = player.Sales.ToArray(),
                UnavailableJobs = player.UnavailableJobIds.ToArray(),
                Transport = (int)player.Inventory.CurrentTransport,
                Phone = (int)player.Inventory.CurrentPhone,
                
                AteRottenFood = player.Sickness.AteRottenFood,
                IsStressed = player.Sickness.IsStressed,
                IsHungry = player.Sickness.IsHungry,
                
                ExtraAccumulatedHealth = player.ExtraAccumulatedHealth,
                PlagueLevel = player.PlagueLevel,
                
                WorkoutCount = player.WorkoutCount,
                HexBoughtCount = player.HexBoughtCount,
                
                StressLevel = player.Stress.Level,
                StressRelaxed = player.Stress.Relaxed,
                StressExercised = player.Stress.Exercised,
                StressCultured = player.Stress.Cultured,
                StressMedicated = player.Stress.Medicated,
                
                DueRent = player.Rent.DueRent,
                OwedRent = player.Rent.OwedRent,
                
                JobXp = experience,
                
                WorkedThisRound = player.WorkedThisRound,
                SkippedWorkCount = player.SkippedWorkCount,
                
                IsHuman = player.IsHuman,
                IsMe = player.IsMe,
                IsHost = player.IsHost,
                IsReady = player.IsReady,
                
                WeekendCardId = weekendStackIds,
                WeekendCardCash = weekendStackCash,
                WeekendCardHealth = weekendStackHealth,
                WeekendCardHappy = weekendStackHappy,
                WeekendCardTime = weekendStackTime,
                WeekendCardSpecial = weekendStackSpecial,
                WeekendCardSpecial2 = weekendStackSpecial2,
                
                PetId = player.CurrentPet.Info.Id,
                PetSawOwner = player.CurrentPet.SawOwner,
                PetWasPet = player.CurrentPet.WasPet,
                PetIsHungry = player.CurrentPet.IsHungry,
                PetIsAlive = player.CurrentPet.IsAlive,
                PetJustDied = player.CurrentPet.JustDied,
                PetHasKilledPet = player.CurrentPet.HasKilledPet,
                PetWellBeingLevel = player.CurrentPet.WellBeingLevel,
                PetCurrentHappiness = player.CurrentPet.CurrentHappiness,
                PetCurrentHealth = player.CurrentPet.CurrentHealth,
                PetMaxHappiness = player.CurrentPet.MaxHappiness,
                PetMaxHealth = player.CurrentPet.MaxHealth,
                PetFood = foodQueue,
                
                MissionId = missionIds,
                MissionValue = missionValues,
                
                TimeUsedToStudyInWeekId = timeSpentStudyingInWeekIds,
                TimeUsedToStudyInWeekValue = timeSpentStudyingInWeekValues,
                
                CultureInWeekId = timeSpentInCultureInWeekIds,
                CultureInWeekValue = timeSpentInCultureInWeekValues,
                CultureVisitedInWeek = cultureVisitedInWeek,
                BuildingsEntered = buildingsEnteredInWeek,
                AteAtCluckersInWeek = ateAtCluckersInWeek,
                BoughtLottoInWeek = boughtLottoInWeek,
                ClothesTypesBought = clothesTypesBought,
                
                WorkedOutWeeksInRow = player.ExtraData.WorkedOutWeeksInRow,
                ForgotToEatCount = player.ExtraData.ForgotToEatCount,
                LeastFoodInFridge = player.ExtraData.LeastFoodInFridge,
                WorkInRowCount = player.ExtraData.WorkInRowCount,
                TotalLotteryTicketsBought = player.ExtraData.TotalLotteryTicketsBought,
                LotteryTicketsWeeksInRow = player.ExtraData.LotteryTicketsWeeksInRow,
                YogaWeeksInRow = player.ExtraData.YogaWeeksInRow,
                HikeCount = player.ExtraData.HikeCount,
                SoccerMatchCount = player.ExtraData.SoccerMatchCount,
                LowestStressInGame = player.ExtraData.LowestStressInGame,
                DidBankDeposit = player.ExtraData.DidBankDeposit,
                DidYoga = player.ExtraData.DidYoga,
                DidntPayEveryRent = player.ExtraData.DidntPayEveryRent
            };
        }

        /// <summary>
        /// Turns one week of interaction state into a form JsonUtility can serialize. Plague
        /// building types become ints, zombie entries are copied into an array, and the bought-hex
        /// dictionary is split into parallel id and value arrays. data must be non-null; empty
        /// plague and zombie lists are stored as null.
        /// </summary>
        static InteractionSaveData CreateInteractionSaveData(InteractionWeekData data)
        {
            int[] plagueAffectedBuildings = null;
            ZombieData[] zombiesCrime = null;
            
            InteractionSaveData save = new InteractionSaveData();

            int plagueAffectedBuildingsCount = data.PlagueAffectedBuildings.Count;
            if (plagueAffectedBuildingsCount > 0)
            {
                plagueAffectedBuildings = new int[plagueAffectedBuildingsCount];
                for (int i = 0; i < plagueAffectedBuildingsCount; i++)
                {
                    plagueAffectedBuildings[i] = (int)data.PlagueAffectedBuildings[i];
                }
            }

            if (data.ZombieCrimeWaveData.Count > 0)
            {
                zombiesCrime = data.ZombieCrimeWaveData.ToArray();
            }

            // Unlike the lists above, an empty BoughtHexes still gives two empty arrays, because
            // DictionaryToLists always allocates them.
            DictionaryToLists(data.BoughtHexes, out int[] boughtHexesIds, out string[] boughtHexesValues);

            save.ClosedBuildingType = (int)data.ClosedBuildingType;
            save.PlagueAffectedBuildings = plagueAffectedBuildings;
            save.BoughtHexesIds = boughtHexesIds;
            save.BoughtHexesValues = boughtHexesValues;
            save.ZombieData = zombiesCrime;

            return save;
        }
        
        /// <summary>
        /// Reverses CreateInteractionSaveData: it returns a new InteractionWeekData filled from the
        /// saved arrays and skips any array that is null. data itself must be non-null, since
        /// ClosedBuildingType is read first without a check.
        /// </summary>
        public static InteractionWeekData CreateInteractionData(InteractionSaveData data)
        {
            InteractionWeekData interactionData = new InteractionWeekData();

            interactionData.ClosedBuildingType = (BuildingType)data.ClosedBuildingType;

            if (data.PlagueAffectedBuildings != null)
            {
                foreach (var id in data.PlagueAffectedBuildings)
                {
                    interactionData.PlagueAffectedBuildings.Add((BuildingType)id);
                }
            }

            if (data.BoughtHexesIds != null && data.BoughtHexesValues != null)
            {
                int idLength = data.BoughtHexesIds.Length;
                int valuesLength = data.BoughtHexesValues.Length;
                // Pairs are read only up to the shorter array. For example, ids [3, 5, 3] with
                // values ["a", "b"] give two pairs; if a third value "c" is added, id 3 appears
                // twice and the indexer keeps "c", the later value.
                idLength = Mathf.Min(idLength, valuesLength);
                for (int i = 0; i < idLength; i++)
                {
                    int id = data.BoughtHexesIds[i];
                    string value = data.BoughtHexesValues[i];
                    interactionData.BoughtHexes[id] = value;
                }
            }

            if (data.ZombieData != null)
            {
                // Zombie entries are appended in their saved order.
                interactionData.ZombieCrimeWaveData.AddRange(data.ZombieData);
            }

            return interactionData;
        }

        /// <summary>
        /// Copies a dictionary into two arrays of its size, with keys[i] and values[i] always taken
        /// from the same entry, in enumeration order. An empty dictionary gives two zero-length
        /// arrays rather than null.
        /// </summary>
        static void DictionaryToLists<TK, TV>(Dictionary<TK, TV> dict, out TK[] keys, out TV[] values)
        {
            int i = 0;
            int count = dict.Count;
            keys = new TK[count];
            values = new TV[count];
            foreach (var item in dict)
            {
                keys[i] = item.Key;
                values[i] = item.Value;
                
                i++;
            }
        }
    }
    
    /// <summary>
    /// Both methods store and read an object as plain JsonUtility JSON text, without the version
    /// header or the Wolfenstein3D.Blazkowicz step that SaveGameManager uses.
    /// </summary>
    public static class BinarySerialization
    {
        public static void WriteToBinaryFile<T>(string filePath, T objectToWrite, bool append = false)
        {
            // With append true the new JSON is added after any existing content; otherwise
            // FileMode.Create replaces the file. The using blocks close the writer and the stream
            // even when an exception is thrown.
            using (Stream stream = File.Open(filePath, append ? FileMode.Append : FileMode.Create))
            using (var writer = new StreamWriter(stream))
            {
                writer.Write(JsonUtility.ToJson(objectToWrite));
            }
        }

        public static T ReadFromBinaryFile<T>(string filePath)
        {
            // FileMode.Open throws when the file does not exist, and the whole content is passed
            // to a single FromJson call.
            using (Stream stream = File.Open(filePath, FileMode.Open))
            using (var reader = new StreamReader(stream))
            {
                return JsonUtility.FromJson<T>(reader.ReadToEnd());
            }
        }
    }
}
