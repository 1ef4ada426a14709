using System;
using HyperCasual.Storages;

namespace HyperCasual.User
{
    /// <summary>
    /// The player's history: install time, games and continues, login days. Each start (Init)
    /// records the day's login; everything but the games of this run is saved.
    /// </summary>
    public class UserDataManager : SettingsObject<UserDataManager>, IInitializable
    {
        private const string StoreName = "__HyperCommonUserData";
        private const string InstallTimeKey = "installTime";
        private const string TotalGamesKey = "totalGames";
        private const string TotalContinuesKey = "totalContinues";
        private const string TotalLoginDaysKey = "totalLoginDays";
        private const string ContinuousLoginDaysKey = "continuousLoginDays";
        private const string LastLoginDayKey = "lastLoginDay";

        [NonSerialized]
        private int currentGames;

        public void Init()
        {
            if (IsInitialized)
            {
                return;
            }
            RecordLogin(DateTime.Now);
            IsInitialized = true;
        }

        /// <summary>
        /// The first login day counts 1. A later day adds one to the total; it continues the
        /// streak when it is the day after the last login, else starts a new streak of 1.
        /// Logins on the same day count once.
        /// </summary>
        private void RecordLogin(DateTime now)
        {
            KeyValueStore store = Store;
            DateTime today = now.Date;
            store.SetMultiKeysScope(() =>
            {
                if (!store.HasKey(InstallTimeKey))
                {
                    store.Set(InstallTimeKey, now.ToBinary());
                }
                if (!store.HasKey(LastLoginDayKey))
                {
                    store.Set(TotalLoginDaysKey, 1);
                    store.Set(ContinuousLoginDaysKey, 1);
                    store.Set(LastLoginDayKey, today.ToBinary());
                    return;
                }
                DateTime lastDay = DateTime.FromBinary(store.Get<long>(LastLoginDayKey)).Date;
                if (today <= lastDay)
                {
                    return;
                }
                int continuous = today == lastDay.AddDays(1) ? store.GetInt(ContinuousLoginDaysKey) + 1 : 1;
                store.Set(TotalLoginDaysKey, store.GetInt(TotalLoginDaysKey) + 1);
                store.Set(ContinuousLoginDaysKey, continuous);
                store.Set(LastLoginDayKey, today.ToBinary());
            });
        }

        public void IncrementGamePlayCount(int count)
        {
            currentGames += count;
            Store.Set(TotalGamesKey, GetTotalGames() + count);
        }

        public void IncrementContinueCount(int count)
        {
            Store.Set(TotalContinuesKey, Store.GetInt(TotalContinuesKey) + count);
        }

        public TimeSpan GetTimeSpanFromInstall()
        {
            KeyValueStore store = Store;
            if (!store.HasKey(InstallTimeKey))
            {
                return TimeSpan.Zero;
            }
            return DateTime.Now - DateTime.FromBinary(store.Get<long>(InstallTimeKey));
        }

        /// <summary>
        /// Games finished since install.
        /// </summary>
        public int GetTotalGames()
        {
            return Store.GetInt(TotalGamesKey);
        }

        /// <summary>
        /// Games finished in this run of the app.
        /// </summary>
        public int GetCurrentGames()
        {
            return currentGames;
        }

        public int GetTotalLoginDays()
        {
            return Store.GetInt(TotalLoginDaysKey);
        }

        public int GetContinuousLoginDays()
        {
            return Store.GetInt(ContinuousLoginDaysKey);
        }

        private static KeyValueStore Store
        {
            get { return KeyValueStore.Get(StoreName); }
        }
    }
}
