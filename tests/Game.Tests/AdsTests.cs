using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ITimer = LanroNix.Utilities.ITimer;
using Thread = System.Threading.Thread;
using Bejeweled;
using Bejeweled.Content;
using Bejeweled.Events;
using Bejeweled.Persistence;
using GoogleMobileAds.Api;
using LanroNix.DraperClient;
using LanroNix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Ads, rewarded claims and promotions.</summary>
    public class AdsTests
    {
        private const string ActionUrl = "http://promo.example/buy";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a reset engine loop
        /// and a freshly started app.
        /// </summary>
        public AdsTests()
        {
            EngineLoop.Reset();
            SceneBuilder.StartApp();
        }

        [Fact]
        public void NativeAdLoadsDrawsFittedAndAClickRunsTheAction()
        {
            using (LoopbackServer server = new LoopbackServer(BaseScriptsTests.Png(400, 600)))
            {
                DraperNativeAdProvider provider = SceneBuilder.Add<DraperNativeAdProvider>();
                // The payload names the asset on the loopback server, the URL that a click opens,
                // and a store item id.
                IAd ad = Create(provider, new Hashtable { { "asset", server.Url + "ad.png" }, { "action", ActionUrl }, { "app_store_view_item_id", "42" } });
                Assert.True(ad.IsLoaded);

                List<bool> completed = new List<bool>();
                ad.Show(completed.Add);
                EngineLoop.Frame();
                // The 400x600 image is drawn 1080 wide, so its height is 1080 × 600 / 400 = 1620,
                // with 150 left above it. Item2 is the texture, which keeps its own 400 width.
                Assert.Equal(new Rect(0, 150, 1080, 1620), GUI.LastDrawn.Item1);
                Assert.Equal(400, GUI.LastDrawn.Item2.width);

                // (540, 960) is the middle of that rect: 1080 / 2 across and 150 + 1620 / 2 down.
                EngineLoop.QueueClick(new Vector2(540, 960));
                EngineLoop.Frame();
                // A click completes the show with true and opens the action URL, which the test
                // can see only through the log.
                Assert.Equal(new[] { true }, completed);
                Assert.True(Opened(ActionUrl));
            }
        }

        [Fact]
        public void NativeAdClosesWithoutAClickByCloseButtonOrEscapeAndNeedsAnAsset()
        {
            using (LoopbackServer server = new LoopbackServer(BaseScriptsTests.Png(400, 600)))
            {
                DraperNativeAdProvider provider = SceneBuilder.Add<DraperNativeAdProvider>();
                Hashtable payload = new Hashtable { { "asset", server.Url + "ad.png" }, { "action", ActionUrl } };
                List<bool> completed = new List<bool>();

                Create(provider, payload).Show(completed.Add);
                // (1070, 10) lies above the drawn ad, whose top is at y 150, near the right edge
                // where the test expects the close button. The click and the Escape key each end a
                // separate ad with false.
                EngineLoop.QueueClick(new Vector2(1070, 10));
                EngineLoop.Frame();
                Create(provider, payload).Show(completed.Add);
                EngineLoop.QueueKey(KeyCode.Escape);
                EngineLoop.Frame();

                Assert.Equal(new[] { false, false }, completed);
                Assert.False(Opened(ActionUrl));
                // An ad needs its asset. A payload without one, or an asset URL the server does
                // not answer, leaves the ad unloaded, though the creation callback still fires so
                // that Create returns.
                Assert.False(Create(provider, new Hashtable { { "action", ActionUrl } }).IsLoaded);
                Assert.False(Create(provider, new Hashtable { { "asset", server.Url + "missing.png" } }).IsLoaded);
            }
        }

        [Fact]
        public void CanvasAdFollowsTheImageAspectAndANewAdReleasesTheOld()
        {
            using (LoopbackServer server = new LoopbackServer(BaseScriptsTests.Png(800, 400)))
            {
                DraperNativeCanvasAdProvider provider = CanvasProvider();
                Hashtable payload = new Hashtable { { "asset", server.Url + "ad.png" }, { "action", ActionUrl } };
                var first = (DraperUnityCanvasInterstitial)Create(provider, payload);
                var ad = (DraperUnityCanvasInterstitial)Create(provider, payload);
                // Creating the second ad destroyed the first. The test uses == rather than
                // Assert.Null because the variable still holds the reference, and only the
                // engine's equality reports it as gone.
                Assert.True(first == null);
                Assert.True(ad.IsLoaded);
                // An 800x400 image gives the fitter 800 / 400 = 2.
                Assert.Equal(2f, ad.adRectTransform.GetComponent<AspectRatioFitter>().aspectRatio);
                Assert.Equal(800, ad.adRawImage.texture.width);

                List<bool> completed = new List<bool>();
                // Show activates the ad's object. The frame after HandleClicked completes the ad
                // with true, opens the URL and destroys it, which the final == null checks.
                ad.Show(completed.Add);
                Assert.True(ad.gameObject.activeSelf);
                ad.HandleClicked();
                EngineLoop.Frame();

                Assert.Equal(new[] { true }, completed);
                Assert.True(Opened(ActionUrl));
                Assert.True(ad == null);
            }
        }

        [Fact]
        public void NativeUnityAdLoadsFromItsJsonAndTracksClickAndInstall()
        {
            using (LoopbackServer server = new LoopbackServer(BaseScriptsTests.Png(300, 200)))
            {
                FakeHttp http = new FakeHttp();
                // The ad's data arrives as JSON naming the asset and a store item id. The view,
                // click and install URLs are passed separately.
                string json = "{\"asset\":\"" + server.Url + "ad.png\",\"app_store_view_item_id\":\"42\"}";
                DraperNativeUnityAd ad = new DraperNativeUnityAd(http, json, "http://track/view", "http://track/click", new AppStoreView(), "http://track/install");
                DraperNativeUnityAd loaded = null;
                SceneBuilder.Add<CoroutineHost>().StartCoroutine(ad.LoadCoroutine(a => loaded = a));
                WaitFor(() => loaded != null);

                Assert.True(ad.IsLoaded);
                Assert.Equal(300, ad.GetTexture().width);
                // Only the click and install URLs are requested, in that order, and the view URL
                // is never requested.
                Assert.True(ad.HandleAction());
                Assert.Equal(new[] { "GET http://track/click", "GET http://track/install" }, http.Requests);
            }
        }

        [Fact]
        public void NativeUnityAdSkipsAnEmptyTrackUrlAndReportsAFailedDownload()
        {
            using (LoopbackServer server = new LoopbackServer(BaseScriptsTests.Png(300, 200)))
            {
                FakeHttp http = new FakeHttp();
                string json = "{\"asset\":\"" + server.Url + "missing.png\"}";
                // Here the view URL is empty, the install URL is null, and the server has no such
                // asset.
                DraperNativeUnityAd ad = new DraperNativeUnityAd(http, json, "", "http://track/click", new AppStoreView(), null);
                DraperNativeUnityAd loaded = null;
                SceneBuilder.Add<CoroutineHost>().StartCoroutine(ad.LoadCoroutine(a => loaded = a));
                // The load callback still fires when the download fails, so waiting on it does not
                // time out.
                WaitFor(() => loaded != null);

                Assert.False(ad.IsLoaded);
                ad.HandleAction();
                // Only the click is tracked; the empty URL and the null URL send nothing.
                Assert.Equal(new[] { "GET http://track/click" }, http.Requests);
            }
        }

        [Fact]
        public void RewardedAdTracksTheViewAndAClickClaimsTheReward()
        {
            using (LoopbackServer server = new LoopbackServer(BaseScriptsTests.Png(800, 400)))
            {
                IAd canvasAd = Create(CanvasProvider(), new Hashtable { { "asset", server.Url + "ad.png" }, { "action", ActionUrl } });
                // The claim answer grants 50 coins, matching the reward in the payload.
                FakeHttp http = new FakeHttp { Body = ClaimBody("{\"coins\":50}") };
                Hashtable payload = new Hashtable { { "claim_token", "tok-1" }, { "reward", new Hashtable { { "coins", 50 } } } };
                AdWithReward ad = new AdWithReward(canvasAd, http, "http://track/view", "http://track/click", null, payload, null);
                List<GameClaimService.ClaimResult> claims = ListenForClaims();
                List<bool> completed = new List<bool>();

                Assert.True(ad.IsLoaded && ad.HasReward);
                ad.Show(completed.Add);
                // Showing the ad sends the view request at once. The claim POST follows only the
                // click, so it is Requests[1].
                Assert.Equal(new[] { "GET http://track/view" }, http.Requests);
                ((DraperUnityCanvasInterstitial)canvasAd).HandleClicked();

                Assert.Equal(new[] { true }, completed);
                // The claim goes to the sandbox product under the device's vendor id, with the
                // claim token last.
                Assert.Equal("POST https://claims.example/claim/api/v1/products/sandbox/users/" + Bejeweled.impl.PlugIns.Instance.GetVendorID() + "/tokens/tok-1", http.Requests[1]);
                Assert.Equal(new[] { GameClaimService.ClaimResult.Success }, claims);
                // The granted coins land in the local player's inventory.
                Assert.Equal(50, App.LocalPlayer.Profile.GetInventory().QuantityInInventory(InventoryItems.Coins));
            }
        }

        [Fact]
        public void ClaimsReportInventoryErrorMalformedDataAndFailure()
        {
            List<GameClaimService.ClaimResult> claims = ListenForClaims();
            FakeHttp http = new FakeHttp();
            GameService service = new GameService(http);

            // FakeHttp answers each redeem before the call returns, so the three events arrive in
            // call order. They come from an unknown item name, a body that is not JSON, and a
            // failed request with status -1 and no body.
            http.Body = ClaimBody("{\"coins\":5,\"no_such_item\":1}");
            service.RedeemClaimToken("user", "a");
            http.Body = "not json";
            service.RedeemClaimToken("user", "b");
            http.Status = -1;
            http.Body = string.Empty;
            service.RedeemClaimToken("user", "c");

            Assert.Equal(new[] { GameClaimService.ClaimResult.InventoryError, GameClaimService.ClaimResult.MalformedData, GameClaimService.ClaimResult.Failed }, claims);
        }

        [Fact]
        public void DfpAdLoadsThroughTheAdServiceAndReportsCloseWithoutReward()
        {
            // The age is set and a frame is run before the ad is created, and with it the request
            // is not tagged child-directed. With ServeAds on, the ad loads.
            AgeCompliance.GetInstance().UserAge = 20;
            EngineLoop.Frame();
            InterstitialAd.ServeAds = true;
            IAd ad = Create(SceneBuilder.Add<DraperDFPAdProvider>(), new Hashtable { { "ad_unit_id", "unit-1" } });

            Assert.False(InterstitialAd.LastRequest.TagForChildDirectedTreatment.Value);
            Assert.True(ad.IsLoaded);
            Assert.False(ad.HasReward);
            List<bool> completed = new List<bool>();
            // Closing this ad completes it with false, since it grants no reward.
            ad.Show(completed.Add);
            EngineLoop.Frame();
            Assert.Equal(new[] { false }, completed);
        }

        [Fact]
        public void DfpTagsAPlayerWithoutAPassedAgeAsChildDirectedAndReportsNoFill()
        {
            // No age is set and ServeAds is not turned on here. The request is tagged
            // child-directed and the ad does not load.
            IAd ad = Create(SceneBuilder.Add<DraperDFPAdProvider>(), new Hashtable { { "ad_unit_id", "unit-1" } });
            Assert.True(InterstitialAd.LastRequest.TagForChildDirectedTreatment.Value);
            Assert.False(ad.IsLoaded);
        }

        [Fact]
        public void OpeningTheStoreShowsTheServersStoreAdThroughItsProvider()
        {
            using (LoopbackServer server = new LoopbackServer(BaseScriptsTests.Png(400, 600)))
            {
                AdManager();
                // The server answers the Store placement with a draper-type ad whose asset is the
                // 400x600 PNG.
                Draper.DraperServer.Supply("Store", "{\"type\":\"draper\",\"asset\":\"" + server.Url + "ad.png\"}");
                SceneBuilder.Add<DialogManager>("Dialogs");
                GameObject store = new GameObject("Store");
                // The store stays inactive while its components are added and wired, and World
                // sends Awake only to objects active in the hierarchy. So their Awake waits until
                // the object is activated.
                store.SetActive(false);
                TabContainer tabs = store.AddComponent<TabContainer>().Set("tabButtons", new Button[0]).Set("tabPages", new GameObject[0]);
                store.AddComponent<StoreDialog>().Set("tabContainer", tabs);

                StoreDialog.Create(store, null, "Map");
                WaitFor(() => GUI.LastDrawn != null);
                // The store ad is drawn at its texture's 400 width. Escape then closes it so
                // nothing is left showing.
                Assert.Equal(400, GUI.LastDrawn.Item2.width);
                EngineLoop.QueueKey(KeyCode.Escape);
                EngineLoop.Frame();
            }
        }

        [Fact]
        public void APlacementWithoutAnAdOrAProviderShowsNothing()
        {
            DraperManager manager = AdManager();
            // Store has no ad supplied, and Map's video type is one the test expects no provider
            // of the manager to handle. So after half a second nothing is drawn and no callback
            // runs.
            Draper.DraperServer.Supply("Map", "{\"type\":\"video\",\"asset\":\"http://127.0.0.1:1/ad.png\"}");
            List<bool> completed = new List<bool>();

            manager.ShowPlacement("Store", string.Empty, completed.Add, true);
            manager.ShowPlacement("Map", string.Empty, completed.Add, true);
            EngineLoop.Run(0.5f);

            Assert.Null(GUI.LastDrawn);
            Assert.Empty(completed);
        }

        [Fact]
        public void PromotionButtonShowsWhenReadyAndItsInterstitialFitsAndCloses()
        {
            using (LoopbackServer server = new LoopbackServer(BaseScriptsTests.Png(200, 100)))
            {
                // The Home promotion supplies a button icon, the interstitial image and the
                // action. The icon and the image both come from the loopback server's 200x100 PNG.
                Draper.DraperServer.Supply("Home", "{\"button_asset\":\"" + server.Url + "icon.png\",\"asset\":\"" + server.Url + "ad.png\",\"action\":\"" + ActionUrl + "\"}");
                DialogManager dialogs = SceneBuilder.Add<DialogManager>();
                SceneBuilder.Add<Hud>();
                HomePromotionButton promo = PromoButton("Home", Interstitial());
                Button button = (Button)promo.Get("button");
                Image icon = (Image)promo.Get("icon");
                button.onClick.AddListener(promo.HandleClick);

                // The button stays hidden until the icon has downloaded, then shows with the icon
                // sized to the image.
                Assert.False(button.gameObject.activeSelf);
                WaitFor(() => button.gameObject.activeSelf);
                Assert.Equal(new Vector2(200, 100), icon.rectTransform.sizeDelta);
                Assert.Equal(200, icon.sprite.texture.width);

                button.onClick.Invoke();
                PromotionInterstitial shown = dialogs.transform.GetChild(0).GetComponent<PromotionInterstitial>();
                // Fitted into the 800x800 prefab, the 200x100 image scales by 800 / 200 = 4 to
                // 800x400, keeping its 2:1 aspect.
                Assert.Equal(new Vector2(800, 400), ((Image)shown.Get("ad")).rectTransform.sizeDelta);
                shown.HandleClick();
                EngineLoop.Frame();
                Assert.True(shown == null);
                Assert.True(Opened(ActionUrl));
                // Clicking destroys the interstitial after a frame, opens the action, and records
                // InterstitialClicked as the fourth UI-behaviour entry.
                Assert.Equal("InterstitialClicked", CopernicusObject.instance.LastUIBehavior[3]);

                button.onClick.Invoke();
                shown = dialogs.GetComponentsInChildren<PromotionInterstitial>()[0];
                shown.HandleClose();
                EngineLoop.Frame();
                Assert.True(shown == null);
                // Closing records InterstitialClosed after the source, Promotion and placement
                // entries.
                Assert.Equal(new[] { SourceNames.Map, "Promotion", "Home", "InterstitialClosed" }, CopernicusObject.instance.LastUIBehavior);
            }
        }

        [Fact]
        public void PromotionButtonWithoutAPromotionStaysHidden()
        {
            SceneBuilder.Add<DialogManager>();
            SceneBuilder.Add<Hud>();
            HomePromotionButton promo = PromoButton("Home", Interstitial());
            // With nothing supplied for Home, half a second of frames leaves the button hidden,
            // and a click opens no dialog.
            EngineLoop.Run(0.5f);

            promo.HandleClick();
            Assert.False(((Button)promo.Get("button")).gameObject.activeSelf);
            Assert.Equal(0, DialogManager.Instance.transform.childCount);
        }

        [Fact]
        public void TokenCounterDropsTheLatestEventAfterATwoStarWinAndMultipliesWithoutStacking()
        {
            StatDescription tokens = new StatDescription { _Key = "promo_tokens" };
            PromotionTokenCounter.GetPromotionCounterDelegate counter = () => tokens;
            // The stored token stat is 10. After a win with two stars the label is expected to
            // show 9, one less.
            PlayerProfileData.Set(PlayerProfileData.Current.Stats, "promo_tokens", 10);
            var metagame = (Bejeweled.Meta.Metagame)App.LocalPlayer.Metagame;
            metagame.justWon = true;
            metagame.latestWinStars = 2;
            PromotionTokenCounter.GetPromotionCounter += counter;
            try
            {
                // The counter is activated only after its label is set, so its start-up messages
                // already see the label.
                PromotionTokenCounter tokenCounter = SceneBuilder.Add<PromotionTokenCounter>(null, null, false);
                TextMeshProUGUI label = SceneBuilder.Add<TextMeshProUGUI>("Label", tokenCounter);
                tokenCounter.Set("counterLabel", label);
                tokenCounter.gameObject.SetActive(true);
                Assert.Equal("9", label.text);

                tokenCounter.ShowMultiplier(3);
                tokenCounter.ShowMultiplier(3);
                // A second ShowMultiplier(3) leaves 9 × 3 = 27 rather than 9 × 3 × 3 = 81.
                Assert.Equal("27", label.text);
            }
            finally
            {
                // GetPromotionCounter is static, so the handler is removed even when an assertion
                // fails, which keeps it out of later tests.
                PromotionTokenCounter.GetPromotionCounter -= counter;
            }
        }

        /// <summary>
        /// Asks the provider for an ad and pumps frames until its callback hands one over. If the
        /// callback gives null, WaitFor times out and fails.
        /// </summary>
        private static IAd Create(IAdProvider provider, Hashtable payload)
        {
            IAd created = null;
            provider.CreateAd(payload, ad => created = ad);
            WaitFor(() => created != null);
            return created;
        }

        /// <summary>
        /// Polls up to 500 times, with a 10 ms sleep and a frame each time, about five seconds in
        /// all, so background downloads can finish. The final assert fails the test if the
        /// condition never held.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
            {
                Thread.Sleep(10);
                EngineLoop.Frame();
            }
            Assert.True(condition());
        }

        /// <summary>
        /// An opened URL shows up only as the "Open URL: " log line.
        /// </summary>
        private static bool Opened(string url)
        {
            return Debug.Logs.Any(l => l.Value == "Open URL: " + url);
        }

        private static List<GameClaimService.ClaimResult> ListenForClaims()
        {
            List<GameClaimService.ClaimResult> claims = new List<GameClaimService.ClaimResult>();
            // Statuses are collected in the order the events are raised.
            App.Instance.EventManager.RegisterListenerForEvent<GameClaimService>(e => claims.Add(e.Status));
            return claims;
        }

        // The claims server's "item" is a JSON string holding the encoded item table.
        private static string ClaimBody(string items)
        {
            // Quoted twice, {"coins":50} becomes "{\"coins\":50}" and then
            // "\"{\\\"coins\\\":50}\"". So the item string itself decodes to a JSON string holding
            // the table.
            return "{\"item\":" + Quote(Quote(items)) + "}";
        }

        private static string Quote(string text)
        {
            // Backslashes are doubled before quotes are escaped. The other order would double the
            // backslashes just added for the quotes.
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static DraperNativeCanvasAdProvider CanvasProvider()
        {
            // Builds the ad prefab inactive, with a background, a close image, and a raw image
            // carrying the AspectRatioFitter that the ad sets, then gives it to the provider as
            // its AdPrefab.
            DraperUnityCanvasInterstitial prefab = SceneBuilder.Add<DraperUnityCanvasInterstitial>("AdPrefab", null, false);
            prefab.background = SceneBuilder.Add<Image>("Background", prefab);
            prefab.closeButton = SceneBuilder.Add<Image>("Close", prefab);
            prefab.adRawImage = SceneBuilder.Add<RawImage>("Ad", prefab);
            prefab.adRectTransform = prefab.adRawImage.rectTransform;
            prefab.adRawImage.gameObject.AddComponent<AspectRatioFitter>();
            DraperNativeCanvasAdProvider provider = SceneBuilder.Add<DraperNativeCanvasAdProvider>();
            provider.AdPrefab = prefab.gameObject;
            return provider;
        }

        private static DraperManager AdManager()
        {
            // Both providers are added before the manager is activated, so they exist before it
            // becomes active.
            DraperManager manager = SceneBuilder.Add<DraperManager>("Ads", null, false);
            manager.gameObject.AddComponent<DraperNativeAdProvider>();
            manager.gameObject.AddComponent<DraperDFPAdProvider>();
            manager.gameObject.SetActive(true);
            return manager;
        }

        private static GameObject Interstitial()
        {
            PromotionInterstitial prefab = SceneBuilder.Add<PromotionInterstitial>("Interstitial", null, false);
            // This 800x800 rect bounds the fitted ad image.
            prefab.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 800);
            prefab.Set("ad", SceneBuilder.Add<Image>("Ad", prefab));
            return prefab.gameObject;
        }

        private static HomePromotionButton PromoButton(string placement, GameObject interstitialPrefab)
        {
            // Wires the button, its icon, the placement name and the interstitial prefab into the
            // promotion before activating it.
            HomePromotionButton promo = SceneBuilder.Add<HomePromotionButton>("Promotion", null, false);
            Button button = SceneBuilder.Add<Button>("Button", promo);
            promo.Set("button", button)
                .Set("icon", SceneBuilder.Add<Image>("Icon", button))
                .Set("placementName", placement)
                .Set("interstitialPrefab", interstitialPrefab);
            promo.gameObject.SetActive(true);
            return promo;
        }

        /// <summary>
        /// An empty behaviour that only runs the ad's load coroutine.
        /// </summary>
        private sealed class CoroutineHost : MonoBehaviour
        {
        }

        /// <summary>The claims and tracking servers: records each request and answers it at once.</summary>
        private sealed class FakeHttp : IHttp
        {
            /// <summary>
            /// Each request is logged as its method and URL; bodies are not recorded.
            /// </summary>
            public readonly List<string> Requests = new List<string>();
            /// <summary>
            /// Status and Body answer every request until a test changes them.
            /// </summary>
            public int Status = 200;
            public string Body = string.Empty;

            public void Get(string url, HttpResponseDelegate responseDelegate)
            {
                Requests.Add("GET " + url);
                responseDelegate(Status, Body);
            }

            public void Post(string url, string body, HttpResponseDelegate responseDelegate)
            {
                Post(url, body, responseDelegate, null);
            }

            public void Post(string url, string body, HttpResponseDelegate responseDelegate, Dictionary<string, string> headers)
            {
                Requests.Add("POST " + url);
                responseDelegate(Status, Body);
            }

            /// <summary>
            /// The timer and headers are ignored, and every POST ends in the same logging path.
            /// </summary>
            public void Post(string url, string body, ITimer timer, HttpResponseDelegate responseDelegate)
            {
                Post(url, body, responseDelegate, null);
            }

            public void Post(string url, string body, ITimer timer, HttpResponseDelegate responseDelegate, Dictionary<string, string> headers)
            {
                Post(url, body, responseDelegate, headers);
            }
        }
    }
}
