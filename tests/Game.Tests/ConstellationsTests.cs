/*
 * Covers the constellation content lists, the merge of local and server progress, the cloning and
 * saving of ConstellationData, and the star animations of a ConstellationController. Data tests
 * call methods directly; Resolve runs the data's bundled resolve callback on a sent copy and a
 * server copy. Animation tests instantiate a prefab from BuildPrefab, whose subs hold given
 * numbers of star placeholders. They Initialize it with a description and progress, then run the
 * loop so timed fills and completions raise events and callbacks in order. Only the scene and
 * persistence tests start the app.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bejeweled;
using Bejeweled.Content;
using Bejeweled.Content.Proto.Constellations;
using Bejeweled.Events;
using Bejeweled.Meta;
using Bejeweled.Meta.Proto.Constellations;
using Bejeweled.Persistence;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Constellation content, the progress merge and the star fill animations.</summary>
    public class ConstellationsTests
    {
        public ConstellationsTests()
        {
            EngineLoop.Reset();
        }

        /// <summary>A constellation prefab with one sub per count, each with that many star placeholders.</summary>
        private static ConstellationController BuildPrefab(params int[] starsPerSub)
        {
            // The controller carries a MaskController and a CanvasGroup, and each
            // sub-constellation child gets its own list of placeholders.
            ConstellationController controller = SceneBuilder.Add<ConstellationController>("Constellation");
            controller.gameObject.AddComponent<MaskController>();
            controller.gameObject.AddComponent<CanvasGroup>();
            var subs = new List<SubConstellationController>();
            foreach (int count in starsPerSub)
            {
                SubConstellationController sub = SceneBuilder.Add<SubConstellationController>("Sub", controller);
                var placeholders = new List<Transform>();
                for (int i = 0; i < count; i++)
                {
                    Transform placeholder = new GameObject("Placeholder").transform;
                    placeholder.SetParent(sub.transform, false);
                    // Placeholders sit 10 apart along x within their sub.
                    placeholder.localPosition = new Vector3(i * 10f, 0f, 0f);
                    placeholders.Add(placeholder);
                }
                sub.Set("starPlaceholders", placeholders);
                subs.Add(sub);
            }
            // The complete background starts inactive; the constellation-complete test checks that
            // it gets switched on.
            GameObject background = SceneBuilder.Add<Image>("Background", controller, false).gameObject;
            return controller.Set("subConstellationControllers", subs)
                .Set("completeBackground", background)
                .Set("constellationCompleteEffect", new GameObject("Effect"))
                .Set("_bigStarPrefab", SceneBuilder.Add<Image>("BigStar").gameObject)
                .Set("_littleStarPrefab", SceneBuilder.Add<Image>("LittleStar").gameObject)
                .Set("_starConnectionPrefab", new GameObject("Connection"));
        }

        private static ConstellationData Progress(int constellation, int sub, int stars, int pending)
        {
            return new ConstellationData
            {
                CurrentConstellationIndex = constellation,
                CurrentSubConstellationIndex = sub,
                CurrentStarCount = stars,
                PendingStars = pending
            };
        }

        /// <summary>
        /// Calls the callback with null, then the sent data, then the server data, and returns the
        /// merged ConstellationData.
        /// </summary>
        private static ConstellationData Resolve(ConstellationData sent, ConstellationData server)
        {
            return (ConstellationData)sent.GetBundledResolveCallback()(null, sent, server);
        }

        /// <summary>
        /// The fill amount of each of the sub's stars, in placeholder order.
        /// </summary>
        private static float[] Fills(SubConstellationController sub)
        {
            return sub.Stars.Select(s => s.fillAmount).ToArray();
        }

        [Fact]
        public void ContentMapsServeEveryItemAndTheListsKeepTheirOrders()
        {
            // Only properties typed as descriptions or unlockables are counted, so other static
            // members such as All are left out.
            PropertyInfo[] constellations = typeof(Constellations).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(ConstellationDescription)).ToArray();
            PropertyInfo[] unlockables = typeof(ConstellationUnlockables).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(UnlockableInventoryItem)).ToArray();
            Assert.Equal(16, constellations.Length);
            Assert.Equal(9, unlockables.Length);
            // Each served asset is named exactly like the property that returns it.
            Assert.All(constellations.Concat(unlockables), p => Assert.Equal(p.Name, ((ScriptableObject)p.GetValue(null)).name));

            // Items() is ordered by SortOrderValue 1 to 16 with Pegasus first, while AllItems
            // keeps its stored order with BlueBatGem first. For unlockables, Items() returns the
            // AllItems list itself.
            List<ConstellationDescription> sorted = Constellations.All.Items();
            Assert.Same(Constellations.Pegasus, sorted[0]);
            Assert.Same(Constellations.BlueBatGem, sorted[15]);
            Assert.Equal(Enumerable.Range(1, 16), sorted.Select(d => d.SortOrderValue));
            Assert.Same(Constellations.BlueBatGem, Constellations.All.AllItems[0]);
            Assert.Same(ConstellationUnlockables.All.AllItems, ConstellationUnlockables.All.Items());
        }

        [Fact]
        public void MergeKeepsTheFurtherProgressBreaksTiesAndTopsUpPendingStars()
        {
            // Sent: Pegasus (12) + 2 + 9 pending = 23; server: 12 + RainDeer's first sub (4) = 16, but further on.
            ConstellationData sent = Progress(1, 0, 2, 9);
            sent.AreConstellationsComplete = true;
            ConstellationData server = Progress(1, 1, 0, 0);

            // The server position wins, and pending becomes 23 − 16 = 7, so the merge loses no
            // star.
            ConstellationData resolved = Resolve(sent, server);

            // The merge returns a new object and leaves the server copy's pending count at 0.
            Assert.NotSame(server, resolved);
            Assert.Equal(new[] { 1, 1, 0, 7 }, new[] { resolved.CurrentConstellationIndex, resolved.CurrentSubConstellationIndex, resolved.CurrentStarCount, resolved.PendingStars });
            // The completion flag is kept from the sent copy. In the next case neither copy sets
            // it, and it comes back false.
            Assert.True(resolved.AreConstellationsComplete);
            Assert.Equal(0, server.PendingStars);

            // Equal progress: more pending stars win, then the sent data.
            sent = Progress(2, 1, 3, 1);
            server = Progress(2, 1, 3, 2);
            // With equal positions the server's 2 pending beats the sent copy's 1. Once the
            // pending counts tie as well, the sent copy's level override wins.
            Assert.Equal(2, Resolve(sent, server).PendingStars);
            server.PendingStars = 1;
            sent.LevelOverrides.Dictionary["level_2"] = "sent";
            server.LevelOverrides.Dictionary["level_2"] = "server";
            resolved = Resolve(sent, server);
            Assert.Equal("sent", resolved.LevelOverrides.Dictionary["level_2"]);
            Assert.False(resolved.AreConstellationsComplete);
        }

        [Fact]
        public void CloneCopiesEveryField()
        {
            ConstellationData data = Progress(3, 2, 1, 5);
            data.AreConstellationsComplete = true;
            data.LevelOverrides.Dictionary["level_7"] = "level_7_hard";

            var clone = (ConstellationData)data.Clone();

            // Every public value-type field must match. LevelOverrides must be a separate object
            // with the same entries.
            foreach (FieldInfo field in typeof(ConstellationData).GetFields().Where(f => f.FieldType.IsValueType))
            {
                Assert.Equal(field.GetValue(data), field.GetValue(clone));
            }
            Assert.NotSame(data.LevelOverrides, clone.LevelOverrides);
            Assert.Equal(data.LevelOverrides.Dictionary, clone.LevelOverrides.Dictionary);
        }

        [Fact]
        public void InitializeBuildsTheSubsAndPendingStarsFillOverTheFillTime()
        {
            SceneBuilder.StartApp();
            ConstellationController constellation = Object.Instantiate(BuildPrefab(3, 4, 5));
            bool initialized = false;

            // The progress is sub 1 with two stars. Sub 0 is complete, sub 1 has its first two of
            // four stars filled and sub 2 is hidden.
            constellation.Initialize(Constellations.Pegasus, false, 1, 2, () => initialized = true);

            List<SubConstellationController> subs = constellation.SubConstellationControllers;
            Assert.True(initialized);
            Assert.Equal(new[] { 3, 4, 5 }, subs.Select(s => s.Stars.Count));
            Assert.True(subs[0].isComplete);
            Assert.Equal(new[] { 1f, 1f, 0f, 0f }, Fills(subs[1]));
            Assert.False(subs[2].gameObject.activeSelf);

            var log = new List<string>();
            constellation.StarCountChanged = () => log.Add("star " + constellation.CurrentStarCount);
            App.Instance.EventManager.RegisterListenerForEvent<ConstellationDoneFilling>(e => log.Add("done " + e.ConstellationDesc.name));
            // A second request made while the first is still filling is dropped: its callback
            // never appears in the log.
            constellation.ShowNewStarsPopulating(1, 2, () => log.Add("filled"));
            constellation.ShowNewStarsPopulating(1, 1, () => log.Add("second request"));

            // 0.5 s before the first star, then 2 s shared by the two stars.
            EngineLoop.Run(2.4f);
            // By 2.4 s both star counts are reported, but the done event and the callback wait for
            // the full 0.5 + 2 = 2.5 s.
            Assert.Equal(new[] { "star 2", "star 3" }, log);
            EngineLoop.Run(0.2f);
            Assert.Equal(new[] { "star 2", "star 3", "done Pegasus", "filled" }, log);
            Assert.True(subs[1].isComplete);
            // Two stars were already lit and two are added, so the count is 4 and sub 1 is full.
            Assert.Equal(4, constellation.CurrentStarCount);
        }

        [Fact]
        public void CompletingASubActivatesTheNextAndTheConstellationCompleteShowsTheBackgroundOnce()
        {
            SceneBuilder.StartApp();
            ConstellationController constellation = Object.Instantiate(BuildPrefab(2, 3));
            // Felix at sub 0 with two stars, so the first sub is full.
            constellation.Initialize(Constellations.Felix, false, 0, 2);
            SubConstellationController next = constellation.SubConstellationControllers[1];
            var log = new List<string>();
            App.Instance.EventManager.RegisterListenerForEvent<ConstellationComplete>(e => log.Add("complete " + e.ConstellationDesc.name));

            // The sub completes in about a second, after which the next sub is shown with all
            // three stars empty.
            constellation.ShowCompleteSubConstellation(() => log.Add("sub done"));
            EngineLoop.Run(1.05f);
            Assert.Equal(new[] { "sub done" }, log);
            Assert.True(next.gameObject.activeSelf);
            Assert.Equal(new[] { 0f, 0f, 0f }, Fills(next));

            GameObject background = (GameObject)constellation.Get("completeBackground");
            constellation.ShowCompleteConstellation(() => log.Add("shown"));
            // After 3.1 s the effect has been cloned once and the background is on, but the
            // callback waits for the hold that follows. The ConstellationComplete event and then
            // the callback both arrive within the further 1.2 s.
            EngineLoop.Run(3.1f);
            Assert.Single(constellation.GetComponentsInChildren<Transform>(), t => t.gameObject.name == "Effect(Clone)");
            Assert.True(background.activeSelf);
            Assert.Single(log);
            EngineLoop.Run(1.2f);
            Assert.Equal(new[] { "sub done", "complete Felix", "shown" }, log);

            // The background is already on, so the second run has no hold after the effect.
            constellation.ShowCompleteConstellation(null);
            EngineLoop.Run(3.1f);
            // The second run raises ConstellationComplete again within 3.1 s, and a null callback
            // is accepted.
            Assert.Equal("complete Felix", log.Last());
        }

        [Fact]
        public void StaleStarCountsAreCachedFromThePrefab()
        {
            ConstellationController prefab = BuildPrefab(3, 4, 5);
            ConstellationDescription description = Object.Instantiate(Constellations.Pegasus);
            // Clearing the flag on a copy lets it cache anew without touching the shared Pegasus
            // asset.
            description.Set("isStarCountCached", false);

            // The first prefab's counts are cached, and the later call with three subs is ignored.
            // That gives 2 + 2 = 4 stars in two subs, with an out-of-range sub reading 0.
            description.CacheStarCounts(BuildPrefab(2, 2));
            description.CacheStarCounts(prefab);

            Assert.Equal(4, description.ConstellationStarCount);
            Assert.Equal(2, description.SubConstellationsCount);
            Assert.Equal(2, description.GetSubConstellationStarCount(1));
            Assert.Equal(0, description.GetSubConstellationStarCount(2));

            // Felix is already cached, so it keeps 17 rather than the prefab's 3 + 4 + 5 = 12.
            Constellations.Felix.CacheStarCounts(prefab);
            Assert.Equal(17, Constellations.Felix.ConstellationStarCount);
        }

        [Fact]
        public void AFillStopsWhenTheSubCompletesAndNoStarsCallsBackAtOnce()
        {
            SceneBuilder.StartApp();
            ConstellationController constellation = Object.Instantiate(BuildPrefab(3, 3));
            // Pegasus sub 0 with two of its three stars.
            constellation.Initialize(Constellations.Pegasus, false, 0, 2);
            int stars = 0;
            var log = new List<string>();
            constellation.StarCountChanged = () => stars++;

            // Asking for zero stars calls back immediately, without running the loop.
            constellation.ShowNewStarsPopulating(0, 0, () => log.Add("nothing to fill"));
            Assert.Equal(new[] { "nothing to fill" }, log);

            // Three stars share 2 s, but the sub is full after the first.
            constellation.ShowNewStarsPopulating(0, 3, () => log.Add("filled"));
            // Only one of the three requested stars is counted, because it fills the sub, and the
            // fill then ends.
            EngineLoop.Run(1.2f);
            Assert.Equal(1, stars);
            Assert.Equal("filled", log.Last());
            Assert.True(constellation.SubConstellationControllers[0].isComplete);

            // The finished fill no longer blocks a new one, which ends at once on the full sub.
            constellation.ShowNewStarsPopulating(0, 1, () => log.Add("again"));
            EngineLoop.Run(0.6f);
            Assert.Equal("again", log.Last());
            Assert.Equal(1, stars);
        }

        [Fact]
        public void ProgressAndLevelOverridesSurviveASaveAndLoad()
        {
            SceneBuilder.StartApp();
            ConstellationData data = GamePersistableManager.GetPersistable<ConstellationData>(null);
            data.PendingStars = 4;
            data.CurrentConstellationIndex = 2;
            data.LevelOverrides.Dictionary["level_9"] = "level_9_alt";
            // OnDataChanged stores the data. Clearing the persistables cache makes the next
            // GetPersistable load a new instance from what was stored.
            data.OnDataChanged();

            GamePersistableManager.persistables.Clear();

            ConstellationData loaded = GamePersistableManager.GetPersistable<ConstellationData>(null);
            Assert.NotSame(data, loaded);
            Assert.Equal("level_9_alt", loaded.LevelOverrides.Dictionary["level_9"]);
            ConstellationsController progress = ((ConstellationsPlayerProfile)App.LocalPlayer.Profile).constellationsController;
            // The loaded values also reach the profile's constellation progress: 4 pending,
            // constellation 2, sub 0.
            Assert.Equal(new[] { 4, 2, 0 }, new[] { progress.pendingStarCount, progress.currentConstellationIndex, progress.currentSubConstellationIndex });
        }
    }
}
