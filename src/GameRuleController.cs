/*
 * Runs a last-one-standing match between the player and a set of spawned enemies, driven by the
 * StateManager states it subscribes to in Start. Entering Matching builds the enemy list and
 * shuffles the field's spawn points. Leaving Matching places, activates and arms those enemies,
 * and the Back state destroys them. Deaths of the player or of any enemy go through LosePlayer,
 * which keeps nowPlayerCount and ActiveEnemies in step, raises OnDeadPlayer and OnWonPlayer,
 * switches the enemies' AI as the field thins and moves to Success when the player outlives every
 * enemy. While the Game, LosePlayer or Result states run, each enemy's _FixedUpdate is called from
 * here.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using HyperCasual;

public class GameRuleController : SingletonMonoBehaviour<GameRuleController>
{
    /// <summary>
    /// Enemy count used when small-start mode is off, and the upper bound of the clamp in InitGame
    /// when it is on.
    /// </summary>
    [SerializeField] int defaultEnemyNum;
    [SerializeField] BallHolderController player;
    [SerializeField] BallHolderController EnemyPrefab;

    /// <summary>
    /// Enemy count of the current round. Start sets it to defaultEnemyNum and only InitGame changes
    /// it, so with small-start mode off it keeps that value across rounds.
    /// </summary>
    public int enemyNum { get; private set; }
    public BallHolderController Player => player;

    /// <summary>
    /// Participants still counted as alive, the player included. InitGame sets it to PlayerNum, and
    /// LosePlayer lowers it by one per death and stops at 1.
    /// </summary>
    int nowPlayerCount;

    public int PlayerNum => enemyNum + 1;

    /// <summary>
    /// Field spawn points in random order for the current round. Index 0 is kept for the player and
    /// enemies are placed from index 1 on, so InitGame must fill it before SpawnPointForPlayer or
    /// InitEnemiesTransform is used.
    /// </summary>
    Transform[] shuffledSpawnPoints;

    public event Action<BallHolderController> OnDeadPlayer;
    public event Action<BallHolderController> OnWonPlayer;
    public Transform SpawnPointForPlayer => shuffledSpawnPoints[0];

    /// <summary>
    /// Enemies still in the round; the player is never in it. CreateEnemy adds entries, LosePlayer
    /// removes them one at a time as they die and DeletePlayers removes them all, and its count
    /// decides every branch of LosePlayer.
    /// </summary>
    public List<BallHolderController> ActiveEnemies { get; } = new List<BallHolderController>();

    /// <summary>
    /// Display names are picked uniformly at random in CreateEnemy. Some entries appear more than
    /// once, which makes them likelier, and two enemies can get the same name.
    /// </summary>
    static string[] nameList = { "Patches", "Vamos", "Senpai", "FireKeep", "Chantal", "Nicole", "Wendy", "Jooooo", "BeerWard", "Anonymous", "Howitzer", "oshimasta", "n0xz", "dargons", "flore5", "just4me", "fishymam", ":)", "-_-", "chat0021", "Mr.Cheat", "MIKADO", "Baitsua", "Boss", "Master", "Doctor", "Zodiac", "Viper", "Snake", "X", "Z", "FD", "HQ", "Earl", "HAL", "Bishop", "Jr.", "Buster", "Lightning", "Volt", "<html>", "8-bit", "Comet", "Hubble", "Supernova", "Dark Matter", "Agent 999", "Alias", "Blueberry", "Butterfly", "Champagne", "Chardonnay", "Black Lotus", "Black Widow", "Dahlia", "Dollface", "Firefly", "Frostbite", "Lunar", "Ai", "Neptune", "Shadow", "Venus", "Vivi", "Zelda", "Ivy", "Jo Jo", "Juno", "Dorothy", "Scarlet", "Sherry", "Soda Pop", "Pixy", "Shortcake", "Jolly", "Chocolate Chip", "Juice", "Juiz", "Aqua", "Pigtail", "CooCoo", "Kitten", "Tetra", "Iris", "Lilac", "Penny", "Ruby", "Aurora", "Crystal", "Lapis", "Lele", "Coco", "BBQ", "Pizza", "BBQ", "Pizza", "BBQ", "Pizza", "BBQ", "Choco", "Mustard", "Cheese", "Cheeser", "Choco", "Mustard", "Cheese", "Lion", "Pandei", "Mari", "VirtualDog", "4423", "Locopony", "stealthfrog", "Aquason", "Retoast", "Jam", "crimsama", "Timmy", "Doublejump", "Enigma", "Zoze", "Xylos", "A04", "<3", "iiiiiiii", ";P", "Mona", "ゆうた", "Ray", "Rio", "A10", "なぜわたし", "つみもないひと", "Zen", "Sato", "Pro", "NINJA", "J", "Hi", "K", "Alex", "King", "Bob", "Jay", "Killer", "joined", "join", "lol", "G", "Jeff", "Winner", "boi", "gg", "Jelly", "your mom", "Santa", "Max", "Jake", "daddy", "FBI", "Dan", "Jacob", "Kevin", "Blue", "James", "._.", "●", "XxX", "Daddy", "Frosty", "Yeet", "Me", "u", "Master", "Snow", "Oof", "mom", "Boi", "Jack", "T", "P", "Beast", "Santa", "Unicorn", "Otome", "Ryan", "Seal", "Sam", "Bella", "Yo", "Angel", "Rose", "あ", "aaaa", "ああああ", "Mia", "Mason", "Ben", "Tyler", "Ash", "Mike", "Pinky", "Emily", "Hunter", "Hero", "Fighter", "Daniel", "kiki", "Kevin", "2hotSomber", "2hottecheb", "4menitrac", "Abcronets", "Ablentisa", "Abouticin", "AboveReport", "Affaller", "Agensiq", "AgentStories", "Ahontach", "Aksight", "Albandet", "Alisten", "Allgold", "Alumind", "Alystero", "Americapeer", "Americarlea", "Amnistech", "Amputusin", "Amyellandle", "Anceival", "Andoviran", "Andspika", "Angelinstle", "Angurisserv", "Aquatichelp", "AraLucy", "Archerst", "Archronal", "ArsenalGutsy", "Asecatch", "Aspexafru", "Atoriana", "Atormill", "Banditemid", "BanditGlossy", "Bankfran", "Bankield", "Basemcclod", "Baueraltech", "Bauerhextke", "Beastagilya", "Beatedizor", "Beaticonds", "Bedagon", "BeDeepName", "Bettersh", "Bewiresi", "Bibcory", "Biddikin", "Biggruscra", "BinderPitcher", "Birdield", "Boatrati", "BoltInformer", "Boltonickl", "Bomberagro", "BomberCyber", "BooshChirp", "Bradleyde", "Braient", "BrainyBlond", "BrainyCy", "BreakingBill", "Breastar", "Breezenden", "Brideway", "Brightontr", "Brilliant", "Bristleweka", "Broadheit", "Broadmaki", "Broadwayal", "Broodleique", "Bugsonical", "Bulletinet", "Bunnyname", "Burntaxaley", "BurntBaby", "Cadfarail", "CakeIon", "Cakeriahei", "Calypsi", "Capvaubr", "Cardeenv", "Caroster", "Cartellsoe", "CatBird", "Celancept", "Celinkia", "CertNotice", "CertShabby", "ChanMissing", "ChariNaybor", "ChariYou", "Charmsbudd", "Chasermanal", "ChattyDigy", "CheeseClaw", "Chelleri", "Cherist", "Chikkernath", "Chikknock", "ChikkSun", "Chilledia", "Chilledinck", "ChiLogBandit", "Chirpedixel", "ChoneWater", "Choose2cute", "Chooseistu", "Chrison", "Chroncl", "ChunkyPress", "Circlinte", "Clamponli", "ClassyPro", "Classystic", "Cleauder", "Clemijal", "Cleveranka", "Clinlait", "ClownFree", "Coatravi", "Coinsuns", "Comvest", "Condeline", "Confiren", "ConnJung", "Cononvan", "Conosis", "Conovira", "Crownerplix", "Culuenab", "Cybeerty", "Cyntmarkqa", "Dailydata", "Dailynxtp", "Dalendi", "DanceBall", "DariIntincr", "DarkPuppy", "DaySchool", "DaysInterview", "Daysmas", "Dayspoton", "Daysystest", "Deangstopl", "Defenet", "Delfide", "Dendixel", "Despath", "Detectr", "Deuthfie", "Djettechot", "Doekison", "DollAbove", "Donesses", "Doodlector", "DoomSon", "Doublah", "Doubleracu", "DoubleRip", "DoubleWanna", "Doublyk", "Downerryti", "DragonSingSilly", "Dramannon", "DreamGiggly", "DreamySkater", "Dredgentek", "Drighten", "DrummerNate", "Dubyardan", "DubyaVibrant", "Ductorgi", "DudeCrawler", "Eadexter", "Eagerla", "Eastrumak", "Elganste", "Eliasight", "Eliopal", "Embranibb", "Emplogy", "Empsolin", "Enbeesar", "Endorks", "Enexify", "Enterand", "Enumedia", "Envizqui", "Erlkinsas", "Estelguts", "ExoticStand", "Expeetoo", "Experlios", "Experterco", "ExtraDirty", "Extrasyst", "Eyeshaiser", "EyeSoZaib", "EyeTicker", "Faceciuser", "Facentiosi", "Factecto", "Factuson", "Fallsapixtu", "Frogerjamb", "Fruitik", "Fullydericu", "Fullyster", "FunGroup", "Funnympaqwe", "FuzzyIs", "Gazertopref", "Gazettech", "Gazettell", "Genedata", "GeneralUn", "Geoment", "GiveTeen", "GlaceSocial", "Glamourer", "Glenclumi", "Glimmerbo", "GlimmerElite", "Glosconn", "GlossyBox", "Goodannaly", "Goofylfhe", "Goofynismay", "GoofySleekSurreal", "Gorgeousie", "Goshipod", "Gossiplity", "GotBuddieV2", "GotEternal", "GotPhreek", "HearPrep", "Heddadre", "Hehenspela", "HellIwant", "Helpfulandr", "Hemparrywa", "Heraldique", "Hilduplesh", "HippoBabe", "Hippolentus", "Hirostoptc", "Hitiondn", "HockeyWitha", "IamaMega", "Ianywachi", "Icontrat", "IcyAnime", "IcyScorpion", "Idealometek", "Ifallerma", "IffyHear", "Ilooptaso", "Imparma", "Inacelij", "IncaDoggBeat", "IneedSweetie", "Inemmeca", "Innomeder", "Innovil", "Insidertagr", "Insightlych", "Insightonsp", "InsightShiny", "Instanten", "Jeanserre", "Jellycule", "Jessary", "JewelShang", "Jimmyoksp", "Jingollived", "Kiddouteust", "KidPhia", "Kingerie", "Kinsmetecif", "Kinsysik", "Kitchershot", "Kiwinetmak", "Kiwithored", "Klerwrit", "Knighterci", "Knotexectr", "Knowler", "Koithmar", "LinkAce", "Lipsxippu", "LipsxZoom", "Livepipeop", "Locharie", "Logicankyiv", "Lolazunote", "Lollynninio", "Lordiwogsh", "LordPuppy", "LoveGurly", "Lovestorism", "Ludantifin", "Maklageme", "ManCapo", "Manitear", "Marcsysto", "MarsMercyLou", "Marylorce", "Materfer", "Megstowell", "Melloweric", "Mellowervi", "Menterra", "Meradida", "Merrysarc", "Metrouper", "Mewbuckin", "Mewburydg", "Mildrja", "MindWel", "Mintentech", "Miranne", "Monkeyebra", "Monkeyerro", "MonkeyThin", "Monomnexoft", "Mooninnimb", "MoreMaidRing", "MsSisExpert", "Mulleximi", "Murante", "Muraphynet", "Myheronapt", "Nabobalok", "Nanopodro", "Netflatch", "Newlist", "NewscastFlea", "Nghinkie", "Nicendsman", "NightCrunch", "Norikava", "Norworks", "NoteSolid", "Numtecol", "Occuldi", "Ofarains", "Offerpubl", "Olograir", "Packeitarch", "Pargins", "PatFlirty", "Peachembour", "PeakDiscover", "Peakership", "Peernite", "Platinumin", "Platinumix", "Playeroset", "Plextote", "PlusCoverPod", "PlusNath", "PlusSnoopy", "Plustroufr", "PodPost", "Poppyransul", "Popularlita", "Poshyssield", "Positiverh", "Postenixli", "PrestigeTara", "Pricelesswo", "Prigands", "Produlc", "Promonanz", "Propjet", "Proudoist", "ReaderTinker", "Readyanassi", "Reciperide", "RelaxExotic", "RelaxFox", "Rhonessix", "RichZinChell", "Rideronus", "Rightfishot", "Rimerna", "Robochuntil", "Rockerlect", "RocketBaby", "Rockletive", "RockPlace", "RonzGinger", "Rosagenett", "RosePriceless", "Saigatens", "Saiyandual", "SandAirSubject", "Sanddleaf", "Santarson", "SarenKenji", "Sarenwillam", "Saveret", "ScannerWicked", "Scanzaters", "Schoolment", "Shangstarbu", "Shardexinno", "SharkCrossed", "Sharkerissi", "Shatsketta", "ShayBing", "SportsChrome", "SportsForGo", "SportsRappa", "SpuffyFarer", "Spunkyatea", "Standleas", "Stomator", "Stoophili", "Storiesbygg", "Storiespath", "Streate", "Striksa", "Strongersp", "Supernsersu", "SurrealSlayer", "Surrield", "Susquarfo", "Sveriks", "SweetInca", "Swevenci", "Talerint", "TalesPuffFrog", "Tarlemed", "TasticKissez", "Teacubell", "TeamDeluxe", "Teariserso", "ThrillDrGlossy", "Thrillkido", "Thumbou", "TigerPhat", "TimeRatWzy", "Toptech", "Towneycorp", "Toysrouseal", "Trackerieve", "Trainesch", "Travondo", "Triblonca", "Trimblevlis", "TruckBliki", "Truckkiss", "TrumpBorn", "Trustarmp", "Unctorer", "Unguerie", "Uniquester", "UpdateKrool", "UpdatesHeart", "UpperTracker", "WarZineCar", "WasabiCover", "WaterAsta", "Watertina", "Weaveruste", "Webloguebu", "Webmind", "Weeklysive", "Weirdrisi", "WelCoolLove", "WelTwilight", "Westgluwi", "Wetherdia", "WisdomFluent", "Worldatixtv", "Worldcati", "Wowowmave", "Wyattengo", "Xcaptainst", "XoxoLeventis", "Xoxoxines", "Yauthievent", "Yogapeeple", "Zeetherbi" };

    void Start()
    {
        enemyNum = defaultEnemyNum;
        StateManager.Back.OnStart.Subscribe(a =>
        {
            DeletePlayers();
        });

        StateManager.Matching.OnStart.Subscribe(a =>
        {
            InitGame();
        });

        StateManager.Matching.OnEnd.Subscribe(a =>
        {
            InitEnemiesTransform();
        });

        // A player death only counts while enemies remain; if the player dies after the last enemy
        // is gone, nothing here runs.
        player.OnDead += () =>
        {
            if (ActiveEnemies.Count != 0)
            {
                LosePlayer(player);
                SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.LosePlayer);
                // With the player out, the remaining enemies switch to wandering among themselves;
                // a lone winner keeps the Stay that LosePlayer gave it.
                if (ActiveEnemies.Count > 1) ChangeAllEnemiesAI(AIInputWrapper.AiType.RandomWalk);
            }
        };

        StateManager.Back.OnStart.Subscribe(a => {
            foreach (BallHolderController enemy in ActiveEnemies)
            {
                enemy.Destroy();
            }
        });

        // Enemy fixed-update steps are driven from this subscription, so through it they only
        // advance in these three states.
        Observable.Merge(StateManager.Game.OnFixedUpdate,
                    StateManager.LosePlayer.OnFixedUpdate,
                    StateManager.Result.OnFixedUpdate)
                .Subscribe(a =>
                {
                    foreach (BallHolderController enemy in ActiveEnemies)
                    {
                        enemy._FixedUpdate();
                    }
                });
    }

    void InitGame()
    {
        bool enableSmallNumberAtFirst = SingletonMonoBehaviour<SettingManager>.Instance.EnableSmallNumberAtFirst;
        // Small-start mode grows the enemy count with play count: NumberOfPeopleAtFirst plus
        // PlayCount, kept between 1 and defaultEnemyNum. For example 2 at first, 3 plays and a
        // default of 8 give 5 enemies, while 0 and 0 still give 1.
        if (enableSmallNumberAtFirst)
        {
            int playCount = SingletonMonoBehaviour<ScoreManager>.Instance.PlayCount;
            int firstEnemiesNum = SingletonMonoBehaviour<SettingManager>.Instance.NumberOfPeopleAtFirst + playCount;
            enemyNum = Mathf.Clamp(firstEnemiesNum, 1, defaultEnemyNum);
        }

        SetEnemies(enemyNum);
        // Resets the living count to all enemies plus the player, so 5 enemies give 6.
        nowPlayerCount = PlayerNum;
        ShuffleSpawnpoint();
    }

    private void ShuffleSpawnpoint()
    {
        Transform[] spawnPoints = SingletonMonoBehaviour<FieldManager>.Instance.currentField.SpawnPoints;
        // Sorting by a fresh Guid per element gives a random permutation of the field's spawn
        // points each round.
        shuffledSpawnPoints = spawnPoints.OrderBy(_ => Guid.NewGuid()).ToArray();
    }

    void SetEnemies(int enemyCount)
    {
        for (int i = 0; i < enemyCount; ++i)
        {
            CreateEnemy(i);
        }
    }

    void CreateEnemy(int idx)
    {
        // The int overload of Random.Range excludes its upper bound, so the offset runs from -10
        // to 9. Negative results are raised to 0, so rank 4 with offset -7 gives 0.
        int rank = SingletonMonoBehaviour<ScoreManager>.Instance.Rank + UnityEngine.Random.Range(-10,10);
        rank = Mathf.Max(rank, 0);

        // Enemies are created inactive and, further down, with gravity off, and they stay that way
        // until InitEnemiesTransform places them when Matching ends.
        BallHolderController enemy = Instantiate(EnemyPrefab, transform);
        enemy.gameObject.SetActive(false);
        enemy.PlayerName = nameList[UnityEngine.Random.Range(0, nameList.Length)];
        // Each enemy reports its own death to LosePlayer, which takes it out of ActiveEnemies.
        enemy.OnDead += () => LosePlayer(enemy);

        enemy.Rank = rank;
        enemy.MoveSensitivityWhenPlayerLose = SingletonMonoBehaviour<SettingManager>.Instance.EnemysMoveSensitivityWhenPlayerLose;
        enemy.MoveSensitivityWhenPlayerWin = SingletonMonoBehaviour<SettingManager>.Instance.EnemysMoveSensitivityWhenPlayerWin;
        enemy.BlowPowerRateWhenPlayerLose = SingletonMonoBehaviour<SettingManager>.Instance.EnemysBlowPowerRateWhenPlayerLose;
        enemy.BlowPowerRateWhenPlayerWin = SingletonMonoBehaviour<SettingManager>.Instance.EnemysBlowPowerRateWhenPlayerWin;
        enemy.GetComponent<Rigidbody>().useGravity = false;
        // The skin is chosen by the same clamped rank and then bound to this enemy.
        SingletonMonoBehaviour<SkinManager>.Instance.GetRandomSkin(rank).RegisterController(enemy);
        ActiveEnemies.Add(enemy);
    }

    private void InitEnemiesTransform()
    {
        Debug.Log("AI setting");
        Transform[] spawnPoints = shuffledSpawnPoints;
        // Starts at 1 to leave shuffledSpawnPoints[0] to the player. The modulo wraps when enemies
        // outnumber the other points: with 4 points and 5 enemies the indices are 1, 2, 3, 0, 1,
        // so later enemies can share a point with the player or with each other, apart only by the
        // random offset of up to 2 units.
        int enemiesspawnplaceCount = 1;
        foreach (var enemy in ActiveEnemies)
        {
            Vector2 rand = UnityEngine.Random.insideUnitCircle * 2f;
            var enemyPos = spawnPoints[enemiesspawnplaceCount++ % spawnPoints.Length].position + new Vector3(rand.x, 0, rand.y);
            // The offset is only in X and Z, and y is set to 0, so every enemy starts at height 0
            // whatever the spawn point's own height.
            enemyPos.y = 0;
            enemy.gameObject.SetActive(true);
            enemy.transform.SetParent(transform);
            enemy.initAttitude();
            enemy.transform.position = enemyPos;
            enemy.transform.rotation = Quaternion.Euler(0f, UnityEngine.Random.value * 360, 0f);
            // Gravity comes back on only after the enemy is active and at its spawn position,
            // undoing the state CreateEnemy left it in.
            enemy.GetComponent<Rigidbody>().useGravity = true;
            enemy.SetSnowBall();
            // A lone enemy starts wandering at once; two or more start in Wait.
            enemy.GetComponent<AIInputWrapper>().ChangeAI(enemyNum == 1 ? AIInputWrapper.AiType.RandomWalk : AIInputWrapper.AiType.Wait);
        }
    }

    private float RandomFieldPos()
    {
        // With the int overload of Random.Range the result is a whole number from -13 to 12,
        // returned as a float.
        return UnityEngine.Random.Range(-13, 13);
    }

    private void DeletePlayers()
    {
        foreach (var item in ActiveEnemies)
        {
            item.Destroy();
        }
        // Clearing the list stops LosePlayer, ChangeAllEnemiesAI and the fixed-update loop from
        // reaching the destroyed enemies.
        ActiveEnemies.Clear();
    }

    /// <summary>
    /// Records one death and updates the round. Once nowPlayerCount is down to 1 the survivor is
    /// settled, and later calls return at once. An enemy leaves ActiveEnemies immediately, but its
    /// GameObject is destroyed 2 seconds later; the player is never removed. The checks below then
    /// run in order on the updated counts. With the player alive and 3 enemies (count 4), the first
    /// enemy death leaves 2 enemies and sets all of them to AttackPlayer, the second leaves 1 and
    /// changes nothing, and the third leaves 0, shifts to Success and raises OnWonPlayer for the
    /// player.
    /// </summary>
    private void LosePlayer(BallHolderController machine)
    {
        if (nowPlayerCount <= 1) return;
        --nowPlayerCount;

        if (Player != machine)
        {
            ActiveEnemies.Remove(machine);
            Destroy(machine.gameObject, 2f);
        }
        OnDeadPlayer?.Invoke(machine);

        // The shift to Success happens before the final check below raises OnWonPlayer for the
        // player.
        if (!player.isDead && ActiveEnemies.Count <= 0)
        {
            SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Success);
        }
        if (!player.isDead && ActiveEnemies.Count == 2)
        {
            ChangeAllEnemiesAI(AIInputWrapper.AiType.AttackPlayer);
        }

        // With the player out and one enemy left, that enemy is stopped and announced as the
        // winner.
        if (player.isDead && ActiveEnemies.Count == 1)
        {
            ChangeAllEnemiesAI(AIInputWrapper.AiType.Stay);
            OnWonPlayer?.Invoke(ActiveEnemies.First());
        }

        if (!player.isDead && ActiveEnemies.Count == 0)
        {
            OnWonPlayer?.Invoke(player);
        }
    }

    /// <summary>
    /// Reaches only the enemies still in ActiveEnemies, through the AIInputWrapper on each one.
    /// </summary>
    public void ChangeAllEnemiesAI(AIInputWrapper.AiType type)
    {
        foreach (var enemy in ActiveEnemies)
        {
            enemy.GetComponent<AIInputWrapper>().ChangeAI(type);
        }
    }
}
