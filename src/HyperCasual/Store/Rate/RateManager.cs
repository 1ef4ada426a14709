// Stand-in for the store's review prompt (a device/store service, not rebuilt): prints that it was asked.
using UnityEngine;

namespace HyperCasual.Store.Rate
{
    public class RateManager
    {
        private static RateManager instance;

        public static RateManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RateManager();
                }
                return instance;
            }
        }

        public void ShowRateDialog()
        {
            Debug.Log("Rate dialog");
        }
    }
}
