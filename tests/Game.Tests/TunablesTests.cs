/*
 * Tests the tunables system by writing a JSON document to a temporary file, setting the test user
 * tag to its path and pumping EngineLoop frames until a condition holds. Each test instance owns
 * one document path, and every test starts from a reset engine loop with no kept local file and no
 * static logger. Handlers are subscribed before any frame runs, so events raised during the first
 * frames are caught. The HTTP tests instead drive DraperUnityHttpStringPoster against loopback
 * listeners and read the status and body that its callback receives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LanroNix.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Remote tunables read from a local document, their injection, split tests, the kill switch and HTTP.</summary>
    public class TunablesTests : IDisposable
    {
        /// <summary>
        /// The document the tunables keep under AppContext.BaseDirectory. The constructor and
        /// Dispose delete it so that one test's kept values never reach another, while within a
        /// single test it survives EngineLoop.Reset and serves the next run.
        /// </summary>
        private const string LocalFile = "gatsSSTLocalFile.v2.local";

        /// <summary>
        /// A fresh GUID per instance keeps tests that run in parallel from writing each other's
        /// document.
        /// </summary>
        private readonly string document = Path.Combine(Path.GetTempPath(), "tunables-" + Guid.NewGuid().ToString("N") + ".json");

        public TunablesTests()
        {
            // Reset before deleting the file, so no pump from an earlier test can write it back.
            EngineLoop.Reset();
            File.Delete(Path.Combine(AppContext.BaseDirectory, LocalFile));
            // The logger is static and doubles as an injection target, so it is cleared to keep
            // one test's HostLog out of the next.
            ServerSideTunablesManager.logger = null;
        }

        public void Dispose()
        {
            File.Delete(document);
            File.Delete(Path.Combine(AppContext.BaseDirectory, LocalFile));
            ServerSideTunablesManager.logger = null;
        }

        [Fact]
        public void TunablesLoadFromALocalDocumentAndClearingTheTagReinitializes()
        {
            ServerSideTunablesManager tunables = StartTunables("""
                { "StringProperties": [ { "name": "greeting", "value": "hello" }, { "name": "offer-coins", "value": "coins_1,Sale" },
                                        { "name": "saleEnds", "value": "2030-01-02T03:04:05" }, { "name": "badDate", "value": "soon" } ],
                  "IntProperties": [ { "name": "costPerExtraMove", "value": 9 } ],
                  "BoolProperties": [ { "name": "saleTag", "value": true } ],
                  "FloatProperties": [ { "name": "rate", "value": 1.5 } ] }
                """);
            // Nullable, so FrameUntil can tell whether the event fired at all as well as which
            // value it carried.
            bool? firstTime = null;
            int changes = 0;
            tunables.OnAllClientsHaveOnlineData += first => firstTime = first;
            tunables.changed += () => changes++;

            FrameUntil(() => firstTime != null);

            Assert.True(firstTime);
            Assert.Equal(1, changes);
            Assert.True(tunables.HasOnlineData());
            Assert.Equal("hello", tunables.GetStringProperty("greeting", "x"));
            Assert.Equal(9, tunables.GetIntProperty("costPerExtraMove", 0));
            Assert.True(tunables.GetBoolProperty("saleTag", false));
            Assert.Equal(1.5f, tunables.GetFloatProperty("rate", 0f));
            Assert.Equal(4, tunables.GetIntProperty("missing", 4));
            Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), tunables.GetDateTimeProperty("saleEnds", DateTime.MinValue));
            // "soon" does not parse as a date, so the supplied default comes back instead of an
            // exception.
            Assert.Equal(DateTime.MinValue, tunables.GetDateTimeProperty("badDate", DateTime.MinValue));
            // The offer is stored under the key "offer-coins" and read back with only the suffix.
            Assert.Equal("coins_1,Sale", tunables.GetOfferString("coins"));

            // Clearing the tag empties the stored test user tag and replaces the instance. The old
            // object then compares equal to null through the overloaded ==, yet it is still a
            // distinct reference from the new one.
            tunables.ClearTestUserTag();
            ServerSideTunablesManager fresh = ServerSideTunablesManager.Instance;
            EngineLoop.Frame();

            Assert.Equal("", LocalPlayerSettings.GetTestUserTag());
            Assert.True(tunables == null);
            Assert.NotSame(tunables, fresh);
            Assert.Same(fresh, ServerSideTunablesManager.Instance);
            // The fresh instance has no document yet, so every read falls back to its default.
            Assert.Equal("x", fresh.GetStringProperty("greeting", "x"));
            Assert.Equal(0, fresh.GetIntProperty("costPerExtraMove", 0));
            Assert.False(fresh.HasKey("greeting"));
        }

        [Fact]
        public void DocumentKeysInjectIntoStaticMembersAndANewDocumentRevertsThemFirst()
        {
            // Injection names a type of the game's assembly: the target is reached through its static logger.
            HostLog target = new HostLog();
            ServerSideTunablesManager.logger = target;
            // Each '#' in the template becomes this prefix, so a key such as the one for Lives
            // names a field or property on the object held in ServerSideTunablesManager.logger.
            const string Member = "scriptable:ServerSideTunablesManager:logger:";
            // "#Bonus@bonusTest@big" is a group key for a split test that has no assignment here.
            // Bonus therefore ends up as 20 with exactly one setter call.
            ServerSideTunablesManager tunables = StartTunables(("""
                { "StringProperties": [ { "name": "#Title", "value": "sale" }, { "name": "#Costs", "value": "3, 4,5" },
                                        { "name": "#Times", "value": "0.25,2.5" } ],
                  "IntProperties": [ { "name": "#Lives", "value": 8 }, { "name": "#Bonus@bonusTest@big", "value": 30 },
                                     { "name": "#Bonus", "value": 20 } ],
                  "BoolProperties": [ { "name": "#Sale", "value": true } ],
                  "FloatProperties": [ { "name": "#Speed", "value": 2.5 } ] }
                """).Replace("#", Member));
            int changes = 0;
            tunables.changed += () => changes++;

            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE the comma is the decimal separator, so "0.25,2.5" and 2.5 only come out
            // as 0.25, 2.5 and 2.5 if parsing ignores the current culture. The culture is restored
            // straight after the wait.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            FrameUntil(() => changes == 1);
            CultureInfo.CurrentCulture = culture;

            Assert.Equal(8, target.Lives);
            Assert.Equal(2.5f, target.Speed);
            Assert.True(target.Sale);
            Assert.Equal("sale", target.Title);
            // "3, 4,5" shows that the space after a comma is tolerated in int lists.
            Assert.Equal(new[] { 3, 4, 5 }, target.Costs);
            Assert.Equal(new List<float> { 0.25f, 2.5f }, target.Times);
            Assert.Equal(20, target.Bonus);
            Assert.Equal(1, target.BonusSets);

            // The second document sets only Lives. Resuming the application refetches it, and
            // every other injected member returns to the value it held before the first injection,
            // for example Speed back to 1f and Bonus back to 0.
            File.WriteAllText(document, """{ "IntProperties": [ { "name": "#Lives", "value": 6 } ] }""".Replace("#", Member));
            EngineLoop.ApplicationPause(false);
            FrameUntil(() => changes == 2);

            Assert.Equal(6, target.Lives);
            Assert.Equal(1f, target.Speed);
            Assert.False(target.Sale);
            Assert.Equal("plain", target.Title);
            Assert.Equal(new[] { 1 }, target.Costs);
            Assert.Equal(new List<float> { 0.5f }, target.Times);
            Assert.Equal(0, target.Bonus);
        }

        [Fact]
        public void SplitTestReadsTheGroupKeyUnlessItsUseFlagIsFalse()
        {
            File.WriteAllText(document, """
                { "IntProperties": [ { "name": "coins", "value": 10 }, { "name": "coins@coinTest@big", "value": 50 },
                                     { "name": "moves", "value": 5 }, { "name": "moves@coinTest@big", "value": 7 } ],
                  "BoolProperties": [ { "name": "moves_useSwrve", "value": false } ] }
                """);
            // A provider built directly, with the kept file named by LocalFile. Its client is
            // updated by hand once, and then frames are pumped until data arrives.
            GatsSSTProvider baseProvider = new GatsSSTProvider("file://" + document + "?1", LocalFile);
            baseProvider.client.Update();
            FrameUntil(baseProvider.HasOnlineData);
            // With coinTest assigned to "big", coins reads its group key and gives 50. moves also
            // has a group key, but moves_useSwrve is false, so it gives the base value 5. hearts
            // has no key at all and gives its default of 3.
            SelectKeyBasedOnSplitTest split = new SelectKeyBasedOnSplitTest(baseProvider,
                new ABTestIterable(new ABTestAssignment("coinTest", "big")));

            Assert.True(split.HasOnlineData());
            Assert.Equal(50, split.GetIntProperty("coins", 0));
            Assert.Equal(5, split.GetIntProperty("moves", 0));
            Assert.Equal(3, split.GetIntProperty("hearts", 3));
        }

        [Fact]
        public void KillSwitchIsOffUntilTheTunablesAreOnlineThenFollowsThem()
        {
            StartTunables("""{ "BoolProperties": [ { "name": "newStore", "value": true } ] }""");
            // A service of its own: the app's KillSwitchService.Instance may have been initialized by another test.
            KillSwitchService killSwitch = new KillSwitchService();
            killSwitch.Initialize();

            // Before the tunables are online every feature reads as off, even one set to true in
            // the document.
            Assert.False(killSwitch.IsFeatureEnabled("newStore"));

            FrameUntil(() => killSwitch.IsInitiatilized);

            Assert.True(killSwitch.IsFeatureEnabled("newStore"));
            // A feature that the document does not name stays off once the switch is initialized.
            Assert.False(killSwitch.IsFeatureEnabled("oldStore"));
        }

        [Fact]
        public void KeptDocumentServesTheNextRunUntilAFetchSucceeds()
        {
            StartTunables("""{ "IntProperties": [ { "name": "lives", "value": 7 } ] }""");
            FrameUntil(() => ServerSideTunablesManager.Instance.HasOnlineData());

            // Resetting the loop stands for the next run of the app. The file written by the first
            // run stays, and the document is then made unparsable so the fetch fails.
            EngineLoop.Reset();
            HostLog log = new HostLog();
            ServerSideTunablesManager.logger = log;
            File.WriteAllText(document, "{ not json");
            ServerSideTunablesManager next = StartTunables(null);
            int changes = 0;
            next.changed += () => changes++;
            // The failed fetch is reported as a warning. Two further seconds of frames show that
            // no late change arrives.
            FrameUntil(() => log.Warnings.Count > 0);
            EngineLoop.Run(2f);

            // lives comes from the kept file, while HasOnlineData stays false and changed is never
            // raised, because no fetch succeeded.
            Assert.Equal(7, next.GetIntProperty("lives", 0));
            Assert.False(next.HasOnlineData());
            Assert.Equal(0, changes);
        }

        [Fact]
        public void HttpGetAndPostAnswerTheLoopbackServersBody()
        {
            // The server answers every path with the same body, so the GET and the POST must both
            // report it with status 200.
            using (LoopbackServer server = new LoopbackServer(Encoding.UTF8.GetBytes("{\"ok\":1}")))
            {
                DraperUnityHttpStringPoster http = DraperUnityHttpStringPoster.GetInstance();
                List<string> answers = new List<string>();
                http.Get(server.Url + "get", (status, body) => answers.Add(status + " " + body));
                http.Post(server.Url + "post", " ", (status, body) => answers.Add(status + " " + body),
                    new Dictionary<string, string> { { "Content-Type", "application/json" } });

                FrameUntil(() => answers.Count == 2);

                Assert.Equal(new[] { "200 {\"ok\":1}", "200 {\"ok\":1}" }, answers);
            }
        }

        [Fact]
        public void HttpToAnUnreachableAddressAnswersFailure()
        {
            string answer = null;
            // The port was free a moment ago and nothing is listening on it, so the connection is
            // refused. The callback gets -1 and an empty body.
            DraperUnityHttpStringPoster.GetInstance().Get("http://127.0.0.1:" + FreePort() + "/", (status, body) => answer = status + "|" + body);

            FrameUntil(() => answer != null);

            Assert.Equal("-1|", answer);
        }

        [Fact]
        public void HttpPostWhoseTimerRunsOutAnswersFailure()
        {
            // A server that takes the connection and never answers.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                string answer = null;
                Deadline timer = new Deadline(0.3);
                DraperUnityHttpStringPoster.GetInstance().Post("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/",
                    "body", timer, (status, body) => answer = status + "|" + body);
                // After one frame the 0.3 s deadline has not passed, so no answer has arrived yet.
                EngineLoop.Frame();
                Assert.Null(answer);

                FrameUntil(() => answer != null);

                // The timer has run out, which shows the -1 came from the deadline rather than
                // from the connection.
                Assert.True(timer.TimeoutExceeded());
                Assert.Equal("-1|", answer);
            }
            finally
            {
                silent.Stop();
            }
        }

        /// <summary>Writes the document (unless null), points the test user tag at it and initializes the tunables.</summary>
        private ServerSideTunablesManager StartTunables(string json)
        {
            // A null json keeps whatever document is already on disk, as the kept-document test
            // needs.
            if (json != null)
            {
                File.WriteAllText(document, json);
            }
            LocalPlayerSettings.SetTestUserTag(document);
            // Reinitializing replaces any earlier instance, which is why the new Instance is read
            // afterwards.
            ServerSideTunablesManager.ReinitializeInstance("Sprout", "game", "android", "1.0");
            return ServerSideTunablesManager.Instance;
        }

        /// <summary>
        /// Returns after five seconds even if the condition never holds. The caller's assertions
        /// then report the failure, and the 2 ms sleep gives background I/O time to finish between
        /// frames.
        /// </summary>
        private static void FrameUntil(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(5))
            {
                EngineLoop.Frame();
                Thread.Sleep(2);
            }
        }

        private static int FreePort()
        {
            // Binding port 0 lets the OS pick a free port, which is read and released at once.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// An ITimer whose time runs from construction. TimeoutExceeded becomes true once the given
        /// number of seconds has passed.
        /// </summary>
        private sealed class Deadline : LanroNix.Utilities.ITimer
        {
            private readonly Stopwatch clock = Stopwatch.StartNew();
            private readonly double seconds;

            public Deadline(double seconds)
            {
                this.seconds = seconds;
            }

            public bool TimeoutExceeded()
            {
                return clock.Elapsed.TotalSeconds >= seconds;
            }
        }

        /// <summary>The host's logger: keeps the warnings, and carries fields for the tunables to set.</summary>
        public sealed class HostLog : ILog
        {
            /// <summary>
            /// Kept so the kept-document test can wait for the failed fetch to report.
            /// </summary>
            public readonly List<string> Warnings = new List<string>();
            /// <summary>
            /// These initial values are what the injection test expects after the second document
            /// reverts the members.
            /// </summary>
            public int Lives = 5;
            public float Speed = 1f;
            public bool Sale;
            public string Title = "plain";
            public int[] Costs = { 1 };
            public List<float> Times = new List<float> { 0.5f };
            /// <summary>
            /// Counts setter calls on Bonus, so a test can tell how many keys assigned it, not just
            /// which value won.
            /// </summary>
            public int BonusSets;
            private int bonus;

            public int Bonus
            {
                get { return bonus; }
                set { bonus = value; BonusSets++; }
            }

            /// <summary>
            /// Debug and Error messages are dropped; only warnings are kept.
            /// </summary>
            public void Debug(string message)
            {
            }

            public void Warning(string message)
            {
                Warnings.Add(message);
            }

            public void Error(string message)
            {
            }
        }
    }
}
