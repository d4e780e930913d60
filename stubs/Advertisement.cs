// Stand-in for Stans Assets' cross-platform ad plug-in (SA.CrossPlatform.Advertisement): no ad service is
// reached; every call succeeds at once, and each ad shown or hidden is printed.
using System;

namespace SA.CrossPlatform.Advertisement {
    public enum UM_AdPlatform { Unity }

    public enum UM_RewardedAdsResult { Finished }

    public class SA_Error {
        public string Message;
        public string FullMessage;
    }

    public class SA_Result {
        public bool IsSucceeded = true;
        public SA_Error Error;
    }

    public static class UM_AdvertisementService {
        static UM_iAdsClient mClient = new UM_iAdsClient();

        /// <summary>
        /// The platform argument is ignored here and one shared client is returned for every call;
        /// the plug-in's service returns the client for the platform asked for.
        /// </summary>
        public static UM_iAdsClient GetClient(UM_AdPlatform platform) {
            return mClient;
        }
    }

    public class UM_iAdsClient {
        public UM_Banner Banner = new UM_Banner();
        public UM_FullscreenAds NonRewardedAds = new UM_FullscreenAds("non-rewarded");
        public UM_FullscreenAds RewardedAds = new UM_FullscreenAds("rewarded");

        public void Initialize(Action<SA_Result> callback) {
            callback(new SA_Result());
        }
    }

    public class UM_Banner {
        public void Load(Action<SA_Result> callback) {
            callback(new SA_Result());
        }

        public void Show(Action callback) {
            Console.WriteLine("ad banner shown");
            callback();
        }

        public void Hide() {
            Console.WriteLine("ad banner hidden");
        }

        public void Destroy() {
            Console.WriteLine("ad banner destroyed");
        }
    }

    public class UM_FullscreenAds {
        string mKind;
        public bool IsReady;

        public UM_FullscreenAds(string kind) {
            mKind = kind;
        }

        public void Load(Action<SA_Result> callback) {
            IsReady = true;
            callback(new SA_Result());
        }

        public void Show(Action callback) {
            Console.WriteLine("ad " + mKind + " shown");
            IsReady = false;
            callback();
        }

        public void Show(Action<UM_RewardedAdsResult> callback) {
            Show(() => callback(UM_RewardedAdsResult.Finished));
        }
    }
}
