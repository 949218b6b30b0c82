/*
 * Tests run single engine scripts under the same scripted loop. Each builds a component with
 * SceneBuilder, sets its serialized fields through Set where needed, and drives it with activation
 * changes, direct pointer calls, or EngineLoop.Frame and Run to move time on. They cover pointer
 * forwarding, button alpha, enable callbacks, animation names, a timed sparkle, a material copy
 * for split-alpha sprites, keyed value reads, key building, and an image download. The download is
 * served by LoopbackServer, and WaitUntilDone pumps frames until it completes.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Bejeweled.Ui;
using LanroNix.DraperClient;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The scripts that need the engine alone, run the way the engine runs them.</summary>
    public class BaseScriptsTests
    {
        /// <summary>
        /// Resets before each test, since xUnit makes a new instance per test.
        /// </summary>
        public BaseScriptsTests()
        {
            EngineLoop.Reset();
        }

        [Fact]
        public void PointerHelperForwardsEachEventToItsDelegate()
        {
            PointerEventHandlerHelper helper = SceneBuilder.Add<PointerEventHandlerHelper>();
            List<string> seen = new List<string>();
            helper.OnPointerDownEvent += e => seen.Add("down");
            helper.OnPointerUpEvent += e => seen.Add("up");
            helper.OnPointerEnterEvent += e => seen.Add("enter");
            helper.OnPointerExitEvent += e => seen.Add("exit");
            helper.OnPointerClickEvent += e => seen.Add("click");
            PointerEventData data = new PointerEventData();

            // One event object is passed through a full sequence; each delegate fires once, for
            // its own call, in call order.
            helper.OnPointerEnter(data);
            helper.OnPointerDown(data);
            helper.OnPointerUp(data);
            helper.OnPointerClick(data);
            helper.OnPointerExit(data);

            Assert.Equal(new[] { "enter", "down", "up", "click", "exit" }, seen);
        }

        [Fact]
        public void ConstellationButtonClonedFromPrefabDrivesItsOwnCanvasGroup()
        {
            ConstellationButton prefab = SceneBuilder.Add<ConstellationButton>("Button");
            CanvasGroup prefabGroup = prefab.gameObject.AddComponent<CanvasGroup>();
            prefabGroup.alpha = 0.7f;
            // The prefab's canvasGroup field points at the prefab's own group.
            prefab.Set("canvasGroup", prefabGroup).Set("inactiveButtonAlpha", 0.4f);

            // The engine remaps references inside a copied object, so the clone's field must point
            // at the clone's group, not the prefab's.
            ConstellationButton button = Object.Instantiate(prefab);
            CanvasGroup group = button.GetComponent<CanvasGroup>();
            Assert.Same(group, button.Get("canvasGroup"));

            // With (true, false) the alpha drops to the inactiveButtonAlpha of 0.4, with (true,
            // true) it returns to 1, and with false first the object is deactivated and alpha
            // stays 1; the prefab's 0.7 is untouched, so the clone only wrote its own group.
            button.UpdateButtonState(true, false);
            Assert.Equal(0.4f, group.alpha);
            button.UpdateButtonState(true, true);
            Assert.Equal(1f, group.alpha);
            button.UpdateButtonState(false, false);
            Assert.False(button.gameObject.activeSelf);
            Assert.Equal(1f, group.alpha);
            Assert.Equal(0.7f, prefabGroup.alpha);
        }

        [Fact]
        public void InventoryContainerRaisesOnEveryEnableIncludingThroughItsParent()
        {
            Transform parent = new GameObject("Page").transform;
            CharmsInventoryContainer container = SceneBuilder.Add<CharmsInventoryContainer>(parent: parent);
            int raised = 0;
            // The subscription comes after Add, so any enable during Add is not counted.
            container.OnContainerEnabled += () => raised++;

            // Trace: the container's own off and on counts 1, the parent's off and on counts 2,
            // and activating an already active parent changes nothing, giving 2.
            container.gameObject.SetActive(false);
            container.gameObject.SetActive(true);
            parent.gameObject.SetActive(false);
            parent.gameObject.SetActive(true);
            parent.gameObject.SetActive(true);

            Assert.Equal(2, raised);
        }

        [Fact]
        public void GiftboxPlaysIdleOnEveryEnableAndTheNamedAnimations()
        {
            // Added inactive so the first enable comes after the Animator field is set.
            GiftboxWidget box = SceneBuilder.Add<GiftboxWidget>(active: false);
            Animator animator = box.gameObject.AddComponent<Animator>();
            box.Set("giftboxAnimator", animator);

            box.gameObject.SetActive(true);
            Assert.Equal("GiftBox_Llama_Idle", animator.LastPlayed);
            box.PlayOpen();
            Assert.Equal("GiftBox_Llama_Open", animator.LastPlayed);
            box.PlayReady();
            Assert.Equal("GiftBox_Llama_Collect", animator.LastPlayed);
            box.gameObject.SetActive(false);
            // Each enable plays idle again, even after open and collect have played.
            box.gameObject.SetActive(true);
            Assert.Equal("GiftBox_Llama_Idle", animator.LastPlayed);
        }

        [Fact]
        public void TabSparkleMovesOneSparkleAndHidesItAfterItsLifetime()
        {
            TabSparkle tab = SceneBuilder.Add<TabSparkle>();
            Transform open = new GameObject("Open").transform;
            Transform back = new GameObject("Back").transform;
            GameObject prefab = new GameObject("Sparkle");
            tab.sparklePrefab = prefab;
            tab.sparklePositionOpen = open;
            tab.sparklePositionBack = back;
            tab.sparkleLifetimeSeconds = 1f;

            // Begin reuses its single sparkle, moving it to the chosen anchor rather than making a
            // second one.
            tab.Begin(true);
            GameObject sparkle = open.GetChild(0).gameObject;
            tab.Begin(false);
            Assert.Equal(0, open.childCount);
            Assert.Same(sparkle, back.GetChild(0).gameObject);

            // End starts the one-second lifetime, and a Begin at 0.5 s cancels it, so a full
            // second later the sparkle still shows.
            tab.End();
            EngineLoop.Run(0.5f);
            tab.Begin(true);
            EngineLoop.Run(1f);
            Assert.True(sparkle.activeSelf);

            // Trace: after End, 0.9 s is under the 1 s lifetime and the sparkle shows; 0.2 s more
            // makes 1.1 s and it is hidden.
            tab.End();
            EngineLoop.Run(0.9f);
            Assert.True(sparkle.activeSelf);
            EngineLoop.Run(0.2f);
            Assert.False(sparkle.activeSelf);

            // Disabling the tab destroys the sparkle, which shows only after the frame because
            // destruction is deferred.
            tab.gameObject.SetActive(false);
            Assert.True(sparkle != null);
            EngineLoop.Frame();
            Assert.True(sparkle == null);
        }

        [Fact]
        public void AlphaSplitSetterCopiesTheMaterialAndSetsTheAlphaTexture()
        {
            GameObject go = new GameObject("Icon");
            Image image = go.AddComponent<Image>();
            Material shared = new Material();
            image.material = shared;
            Texture2D alpha = new Texture2D(4, 4);
            image.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            image.sprite.associatedAlphaSplitTexture = alpha;

            // Adding the setter gives the image a copy of its material, so the shared one can be
            // checked for writes.
            ImageAlphaSplitTextureSetter setter = go.AddComponent<ImageAlphaSplitTextureSetter>();
            Assert.NotSame(shared, image.material);

            // With a split alpha texture on the sprite, the modified material gets the flag 1 and
            // that texture, while the shared material's floats stay empty.
            Material modified = setter.GetModifiedMaterial(image.material);
            Assert.Equal(1f, modified.Floats["_AlphaSplitEnabled"]);
            Assert.Same(alpha, modified.Textures["_AlphaTex"]);
            Assert.Empty(shared.Floats);

            // A sprite without a split texture sets the flag to 0 and the texture to null rather
            // than leaving the earlier values.
            image.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            Material plain = setter.GetModifiedMaterial(image.material);
            Assert.Equal(0f, plain.Floats["_AlphaSplitEnabled"]);
            Assert.Null(plain.Textures["_AlphaTex"]);
        }

        [Fact]
        public void SstDataReadsTypedValuesByKeyWithDefaults()
        {
            SSTData data = new SSTData
            {
                StringProperties = new[] { new SSTData.StringDataUnit { name = "offer", value = "coins_1" } },
                IntProperties = new[] { new SSTData.IntDataUnit { name = "lives", value = 5 } },
                BoolProperties = new SSTData.BoolDataUnit[0],
            };

            // Each getter looks only in the array for its own type, so reading the string key
            // offer as an int gives the default 7; a missing name, an empty array or the unset
            // float array also gives the default, and GetKeys lists names in array order, strings
            // before ints.
            Assert.Equal("coins_1", data.GetStringValue("offer", "none"));
            Assert.Equal(5, data.GetIntValue("lives", 0));
            Assert.Equal(7, data.GetIntValue("offer", 7));
            Assert.True(data.GetBoolValue("missing", true));
            Assert.Equal(1.5f, data.GetFloatValue("scale", 1.5f));
            Assert.Equal(new[] { "offer", "lives" }, data.GetKeys());
        }

        [Fact]
        public void SplitTestAndVideoKeysAreBuiltFromTheirParts()
        {
            // Trace: the field, test and group are joined with @ as price@storeTest@groupB; a
            // video key joins video, spender or nonSpender, and the value name with hyphens.
            Assert.Equal("price@storeTest@groupB", new ABTestAssignment("storeTest", "groupB").GetFullKey("price"));
            Assert.Equal("video-spender-minimumLevel", VideoSSTValues.CreateSSTKey(true, VideoSSTValues.minimumLevel));
            Assert.Equal("video-nonSpender-outOfLivesReward", VideoSSTValues.CreateSSTKey(false, VideoSSTValues.outOfLivesReward));
        }

        [Fact]
        public void AdImageLoadsAPngFromALoopbackServer()
        {
            // The served header makes the loaded texture 320 by 50; GetTexture returns the same
            // object on each call, and a 404 completes the request but leaves the image not
            // loaded.
            using (LoopbackServer server = new LoopbackServer(Png(320, 50)))
            {
                AdImage image = new AdImage();
                WWW request = image.Load(server.Url + "ad.png");
                WaitUntilDone(request);

                Assert.True(image.IsLoaded());
                Texture2D texture = image.GetTexture();
                Assert.Equal(320, texture.width);
                Assert.Equal(50, texture.height);
                Assert.Same(texture, image.GetTexture());

                AdImage missing = new AdImage();
                WaitUntilDone(missing.Load(server.Url + "missing.png"));
                Assert.False(missing.IsLoaded());
            }
        }

        [Fact]
        public void AppStoreViewWithoutHandleNeverShowsAndTrackingIsOff()
        {
            // A new view never reports a product loaded or shows one, and FormatInstallTrackUrl
            // gives null for a template URL here.
            AppStoreView view = new AppStoreView();
            view.LoadProduct("12345");
            Assert.False(view.IsProductLoaded());
            Assert.False(view.ShowProduct());
            Assert.Null(AdvertisingSupport.FormatInstallTrackUrl("http://127.0.0.1/install?id={idfa}"));
        }

        /// <summary>
        /// Polls up to 500 times with 10 ms sleeps, about 5 s in all, running a frame each time,
        /// then fails the test if the request is still not done.
        /// </summary>
        internal static void WaitUntilDone(WWW request)
        {
            for (int i = 0; i < 500 && !request.isDone; i++)
            {
                Thread.Sleep(10);
                EngineLoop.Frame();
            }
            Assert.True(request.isDone);
        }

        /// <summary>
        /// Writes a fixed header, then width and height as 4-byte big-endian integers, then a fixed
        /// tail; nothing else follows. Example: 320 is written as 0, 0, 1, 64, since each cast
        /// keeps only the low 8 bits of the shift.
        /// </summary>
        internal static byte[] Png(int width, int height)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' });
                writer.Write(new[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width });
                writer.Write(new[] { (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height });
                writer.Write(new byte[] { 8, 6, 0, 0, 0, 0, 0, 0, 0 });
                return stream.ToArray();
            }
        }
    }

    /// <summary>An HTTP server on 127.0.0.1 that answers /ad.png-like paths with the given bytes and 404 for "missing".</summary>
    internal sealed class LoopbackServer : System.IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public string Url { get; }

        public LoopbackServer(byte[] body)
        {
            // Binding to port 0 makes the system pick a free port, which is read and released so
            // the HttpListener can take it.
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread, which does not keep the process alive, serves one request at a
            // time; once the listener is closed, GetContext throws and the thread returns.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (System.Exception)
                    {
                        return;
                    }
                    // Any path containing missing gets 404 with an empty body; every other path
                    // gets 200 and the whole body.
                    bool missing = context.Request.Url.AbsolutePath.Contains("missing");
                    context.Response.StatusCode = missing ? 404 : 200;
                    if (!missing)
                    {
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closing the listener also ends the serving thread through the exception in GetContext.
        /// </summary>
        public void Dispose()
        {
            listener.Close();
        }
    }
}
