/*
 * Exercises the charm keyboard, charm widgets and the player's charm tag against a scene assembled
 * in code, with EngineLoop standing in for frames and time. The constructor resets the loop, turns
 * off the bulk charm download and starts the app. It then builds one widget, one category icon and
 * one category container to serve as prefabs. Keyboard wires these into a keyboard, and the small
 * readers below list the containers, icons and shown charms it produces. Each test unlocks charms
 * and runs the loop so categories fill over several frames. It then clicks widgets, icons and
 * buttons and checks the layout, the typed charms, callbacks, sound events and saved profile data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bejeweled;
using Bejeweled.Bundles;
using Bejeweled.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The charm keyboard, charm widgets and the player's charm tag.</summary>
    public class CharmsTests
    {
        /// <summary>
        /// Cloned for every displayed charm by the category containers, both input fields and the
        /// charm tag, so all of them share this 50 by 50 widget with its placeholder.
        /// </summary>
        private readonly CharmWidget widgetPrefab;
        private readonly CategoryIcon iconPrefab;
        private readonly CharmCategoryContainer containerPrefab;

        public CharmsTests()
        {
            // Runs before anything is added, so each test builds its scene on a freshly reset
            // loop.
            EngineLoop.Reset();
            // A failed bulk download of an earlier test would stop every widget from loading.
            CharmWidget.SkipDownloadingCharms();
            // The app must be started before the prefabs are built; the tests later read
            // App.SoundManager, App.LocalPlayer and the event manager through it.
            SceneBuilder.StartApp();

            widgetPrefab = Widget("CharmWidget");

            // The icon needs an Image for its category art and a Button, whose interactable flag
            // shows whether its category has any charms. Its Active child is what Lit reads to
            // find the highlighted category.
            iconPrefab = SceneBuilder.Add<CategoryIcon>("CategoryIcon");
            iconPrefab.categoryImage = iconPrefab.gameObject.AddComponent<Image>();
            iconPrefab.gameObject.AddComponent<Button>();
            iconPrefab.activeBackground = new GameObject("Active");
            iconPrefab.activeBackground.transform.SetParent(iconPrefab.transform, false);

            // The container's fields are set by name. Cells are 100 by 100 with 10 spacing, the
            // icon column is 80 wide, the divider is 20 wide and at most 4 widgets are made per
            // frame. These sizes feed the scroll arithmetic in the first test.
            containerPrefab = SceneBuilder.Add<CharmCategoryContainer>("CategoryContainer");
            GridLayoutGroup grid = SceneBuilder.Add<GridLayoutGroup>("Grid", containerPrefab);
            grid.cellSize = new Vector2(100f, 100f);
            grid.spacing = new Vector2(10f, 10f);
            containerPrefab.Set("charmGrid", grid)
                .Set("layoutElement", containerPrefab.gameObject.AddComponent<LayoutElement>())
                .Set("categoryIconParent", Rect("IconParent", containerPrefab, 80f))
                .Set("categoryDivider", Rect("Divider", containerPrefab, 20f))
                .Set("maxCharmsCreatedPerFrame", 4)
                .Set("charmWidgetPrefab", widgetPrefab.gameObject)
                .Set("categoryIconPrefab", iconPrefab.gameObject);
        }

        /// <summary>
        /// Adds a named child with a RectTransform of the given width and a fixed height of 100.
        /// </summary>
        private static RectTransform Rect(string name, Component parent, float width)
        {
            RectTransform rect = SceneBuilder.Child(name, parent).AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(width, 100f);
            return rect;
        }

        /// <summary>
        /// Builds a 50 by 50 widget with a Placeholder child and a grey locked colour. The art test
        /// checks that the placeholder is hidden once charm art is shown.
        /// </summary>
        private static CharmWidget Widget(string name)
        {
            CharmWidget widget = SceneBuilder.Add<CharmWidget>(name);
            widget.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(50f, 50f);
            GameObject placeholder = new GameObject("Placeholder");
            placeholder.transform.SetParent(widget.transform, false);
            return widget.Set("placeholderGraphic", placeholder).Set("lockedColor", new Color(0.5f, 0.5f, 0.5f, 1f));
        }

        /// <summary>
        /// The limit becomes maxCharmsDisplayed. Each displayed entry, spaces included, becomes one
        /// child of displayGrid, which is what the typing test counts.
        /// </summary>
        private CharmInputField InputField(string name, Component parent, int limit)
        {
            CharmInputField field = SceneBuilder.Add<CharmInputField>(name, parent);
            field.maxCharmsDisplayed = limit;
            field.displayGrid = SceneBuilder.Add<HorizontalLayoutGroup>("Display", field);
            field.charmPrefab = widgetPrefab.gameObject;
            return field;
        }

        /// <summary>The keyboard as its prefab holds it: a 300 wide scroll view, categories 20 apart.</summary>
        private CharmKeyboard Keyboard(bool active = true)
        {
            // Only the last line activates the keyboard, after every field it reads has been set.
            // Keyboard(false) leaves it inactive so the tag test can use it as a prefab to clone.
            CharmKeyboard keyboard = SceneBuilder.Add<CharmKeyboard>("CharmKeyboard", null, false);
            keyboard.maxCharmsToProcessPerFrame = 5;
            keyboard.scrollDistanceThreshold = 10f;
            keyboard.scrollArea = SceneBuilder.Add<ScrollRect>("Scroll", keyboard);
            ((RectTransform)keyboard.scrollArea.transform).sizeDelta = new Vector2(300f, 220f);
            // Every change of the scroll position calls OnScroll, so setting
            // horizontalNormalizedPosition in a test moves the highlighted icon and lets later
            // categories fill.
            keyboard.scrollArea.onValueChanged.AddListener(position => keyboard.OnScroll());
            keyboard.categories = SceneBuilder.Add<HorizontalLayoutGroup>("Categories", keyboard.scrollArea);
            keyboard.categories.spacing = 20f;
            keyboard.categoryIcons = SceneBuilder.Add<HorizontalLayoutGroup>("Icons", keyboard);
            // The multi-charm field takes three entries. The single field takes one and starts
            // hidden along with its inset, until SetInputLimit(1) swaps the two fields.
            keyboard.inputField = InputField("Input", keyboard, 3);
            keyboard.inputFieldSingle = InputField("InputSingle", keyboard, 1);
            keyboard.inputFieldSingle.gameObject.SetActive(false);
            keyboard.inset = new GameObject("Inset");
            keyboard.inset.transform.SetParent(keyboard.transform, false);
            keyboard.insetSingle = new GameObject("InsetSingle");
            keyboard.insetSingle.transform.SetParent(keyboard.transform, false);
            keyboard.insetSingle.SetActive(false);
            keyboard.categoryList = CharmCategoryList.instance;
            // Recents are the first entry of the category list, which is why RecentlyUsed is
            // always the first container.
            keyboard.recentlyUsedCategory = CharmCategoryList.instance.categoryList[0];
            keyboard.categoryContainerPrefab = containerPrefab.gameObject;
            keyboard.categoryIconPrefab = iconPrefab.gameObject;
            keyboard.gameObject.SetActive(active);
            return keyboard;
        }

        /// <summary>
        /// Awards one of each named charm as a purchased chest would, so the keyboard treats it as
        /// owned when filling categories.
        /// </summary>
        private static void Unlock(params string[] names)
        {
            foreach (string name in names)
            {
                CharmList.GetCharmDescription(name).AwardThisCharm(1, CharmAwarded.Type.PurchasedChest);
            }
        }

        /// <summary>
        /// Containers are returned in child order, which is their left-to-right scroll order.
        /// </summary>
        private static List<CharmCategoryContainer> Containers(CharmKeyboard keyboard)
        {
            return Enumerable.Range(0, keyboard.categories.transform.childCount)
                .Select(i => keyboard.categories.transform.GetChild(i).GetComponent<CharmCategoryContainer>()).ToList();
        }

        private static List<CategoryIcon> Icons(CharmKeyboard keyboard)
        {
            return Enumerable.Range(0, keyboard.categoryIcons.transform.childCount)
                .Select(i => keyboard.categoryIcons.transform.GetChild(i).GetComponent<CategoryIcon>()).ToList();
        }

        private static CharmCategoryContainer Container(CharmKeyboard keyboard, string category)
        {
            return Containers(keyboard).First(c => c.categoryDescription.name == category);
        }

        /// <summary>
        /// Joins the category names of the icons whose Active background is on; the first test
        /// expects exactly one at a time.
        /// </summary>
        private static string Lit(CharmKeyboard keyboard)
        {
            return string.Join(",", Icons(keyboard).Where(i => i.activeBackground.activeSelf).Select(i => i.GetCategory().name));
        }

        private static IEnumerable<string> Names(IEnumerable<CharmDescription> charms)
        {
            // A null description stands for a typed space and is mapped to " ", so expected arrays
            // can spell spaces out.
            return charms.Select(c => c == null ? " " : c.name);
        }

        /// <summary>
        /// Throws through First if the container shows no widget for that charm.
        /// </summary>
        private static CharmWidget Shown(CharmCategoryContainer container, string charm)
        {
            return container.GetCharmWidgets().First(w => w.CharmDesc.name == charm);
        }

        [Fact]
        public void KeyboardOpensAvailableCategoriesScrollsAndJumpsToAClickedCategory()
        {
            // Snowflake is owned and so appears in the recents, but the existing comment below
            // explains why it fills no category.
            Unlock("Ruby", "Sapphire", "Emerald", "Smile", "Snowflake");
            CharmKeyboard keyboard = Keyboard();

            // One second lets the keyboard finish its first pass at five charms per frame.
            EngineLoop.Run(1f);

            // Snowflake's winter set is out of season: it fills no category, only the recents.
            Assert.Equal(new[] { "RecentlyUsed", "Gems", "Faces" }, Containers(keyboard).Select(c => c.categoryDescription.name));
            Assert.Equal(new[] { "Ruby", "Sapphire", "Emerald", "Smile", "Snowflake" }, Names(Container(keyboard, "RecentlyUsed").GetCharmWidgets().Select(w => w.CharmDesc)));
            Assert.Equal(new[] { "Ruby", "Sapphire", "Emerald" }, Names(Container(keyboard, "Gems").GetCharmWidgets().Select(w => w.CharmDesc)));
            // Faces starts empty even though Smile is owned; it fills only once the scroll below
            // brings it into view.
            Assert.Empty(Container(keyboard, "Faces").GetCharmWidgets());
            // There are four icons but only three containers. The fourth icon's button is
            // disabled.
            Assert.Equal(new[] { true, true, true, false }, Icons(keyboard).Select(i => i.GetComponent<Button>().interactable));
            Assert.Equal("RecentlyUsed", Lit(keyboard));
            Assert.Equal(AudioEventList.PLAY_CHARMS_CHARMKEYBOARD_OPEN, App.SoundManager.LastSoundEvent);

            // Scrolling to the far right highlights Gems, hides the RecentlyUsed grid and fills
            // Faces with Smile.
            keyboard.scrollArea.horizontalNormalizedPosition = 1f;
            EngineLoop.Run(0.5f);

            Assert.Equal("Gems", Lit(keyboard));
            Assert.False(((GridLayoutGroup)Container(keyboard, "RecentlyUsed").Get("charmGrid")).gameObject.activeSelf);
            Assert.Equal(new[] { "Smile" }, Names(Container(keyboard, "Faces").GetCharmWidgets().Select(w => w.CharmDesc)));

            keyboard.scrollArea.horizontalNormalizedPosition = 0f;
            // The scroll is reset to 0 first, so the asserted position comes from the click alone:
            // 360 / 430 ≈ 0.8372, compared to four decimals.
            Icons(keyboard)[1].OnClick();

            // Gems starts at 340 + 20; the scrollable width is 730 - 300.
            Assert.Equal(360f / 430f, keyboard.scrollArea.horizontalNormalizedPosition, 4);
            Assert.Equal("Gems", Lit(keyboard));
        }

        [Fact]
        public void TypingAddsClickedCharmsAndSpacesUpToTheLimitAndSingleModeSwapsTheFields()
        {
            Unlock("Ruby", "Sapphire", "Emerald");
            CharmKeyboard keyboard = Keyboard();
            EngineLoop.Run(1f);
            CharmCategoryContainer gems = Container(keyboard, "Gems");
            CharmInputField input = keyboard.inputField;

            // A click types the charm and plays the select sound on an aux bus, whose id is
            // asserted as given.
            Shown(gems, "Ruby").OnClick();
            Assert.Equal("Play_Charms_CharmKeyboard_SelectCharm", App.SoundManager.LastSoundEvent);
            Assert.Equal(2810845966u, App.SoundManager.LastAuxBus);
            // A space is typed as a null entry.
            input.OnSpaceClicked();
            Shown(gems, "Sapphire").OnClick();
            // With Ruby, a space and Sapphire the field is at its limit of 3, so Emerald is
            // dropped.
            Shown(gems, "Emerald").OnClick();

            Assert.Equal(new[] { "Ruby", " ", "Sapphire" }, Names(input.GetDisplayedCharms()));
            Assert.Equal(3, input.displayGrid.transform.childCount);

            // Backspace removes the last entry. The display child goes away on the next frame,
            // hence the Frame call before counting.
            input.OnBackspaceClicked();
            EngineLoop.Frame();
            Assert.Equal(new[] { "Ruby", " " }, Names(input.GetDisplayedCharms()));
            Assert.Equal(2, input.displayGrid.transform.childCount);

            input.Clear();
            EngineLoop.Frame();
            Assert.Empty(input.GetDisplayedCharms());
            Assert.Equal(0, input.displayGrid.transform.childCount);

            // A limit of 1 hides the multi field and shows the single field and its inset. Ruby
            // fills the single slot and Sapphire is then dropped.
            keyboard.SetInputLimit(1);
            EngineLoop.Frame();
            Shown(gems, "Ruby").OnClick();
            Shown(gems, "Sapphire").OnClick();

            Assert.False(input.gameObject.activeSelf);
            Assert.True(keyboard.inputFieldSingle.gameObject.activeSelf);
            Assert.True(keyboard.insetSingle.activeSelf);
            Assert.Equal(new[] { "Ruby" }, Names(keyboard.inputFieldSingle.GetDisplayedCharms()));
        }

        [Fact]
        public void ClosePassesTheTypedCharmsAndKeepsThemAsRecentWhileCancelPassesNull()
        {
            Unlock("Ruby", "Smile");
            CharmKeyboard keyboard = Keyboard();
            EngineLoop.Run(1f);
            List<string> closed = null;
            // The callback receives the typed names with spaces as " ".
            keyboard.SetKeyboardClosedCallback(charms => closed = charms);
            Shown(Container(keyboard, "Gems"), "Ruby").OnClick();
            keyboard.inputField.OnSpaceClicked();
            // Smile is picked from the recents because it is not a gem.
            Shown(Container(keyboard, "RecentlyUsed"), "Smile").OnClick();

            // Closing hands the charms to the callback, saves them as recents and destroys the
            // keyboard. The destruction shows after a frame, through Unity's overloaded == null.
            keyboard.OnCloseClick();
            EngineLoop.Frame();

            Assert.Equal(new[] { "Ruby", " ", "Smile" }, closed);
            Assert.Equal(new[] { "Ruby", " ", "Smile" }, App.LocalPlayer.Profile.GetRecentlyUsedCharms());
            Assert.True(keyboard == null);
            Assert.Equal(AudioEventList.PLAY_CHARMS_EXITKEYBOARD_TOINVENTORY, App.SoundManager.LastSoundEvent);

            CharmKeyboard cancelled = Keyboard();
            EngineLoop.Run(1f);
            bool called = false;
            List<string> passed = new List<string>();
            cancelled.SetKeyboardCancelCallback(charms => { called = true; passed = charms; });
            // The list starts non-null, so the null assertion proves that cancel passed null
            // rather than leaving it unset.
            cancelled.OnCancelClick();
            EngineLoop.Frame();

            Assert.True(called);
            Assert.Null(passed);
            Assert.True(cancelled == null);
        }

        [Fact]
        public void CharmWidgetShowsScaledArtUnloadsItWithItsLastWidgetAndStopsAfterAFailedDownload()
        {
            CharmWidget first = Widget("First");
            CharmWidget second = Widget("Second");
            // The asset bundle manager's loaded map, keyed by asset id, shows whether Charm_Ruby
            // is still held.
            var loaded = (Dictionary<string, GameObject>)AssetBundleManager.Instance.Get("loaded");

            // Both widgets show Ruby and so share one loaded asset.
            first.SetCharm("Ruby");
            second.SetCharm("Ruby");

            Assert.Equal("Ruby", first.CharmDesc.name);
            GameObject art = (GameObject)first.Get("charmObject");
            Assert.Same(first.transform, art.transform.parent);
            // The art is parented to the widget at half scale, and the placeholder is hidden.
            Assert.Equal(0.5f, art.transform.localScale.x);
            Assert.False(((GameObject)first.Get("placeholderGraphic")).activeSelf);
            // The sound event is emitted from the art object.
            first.PlaySoundEvent("Play_Charm_Ruby");
            Assert.Equal("Play_Charm_Ruby", App.SoundManager.LastSoundEvent);
            Assert.Same(art, App.SoundManager.LastEmitter);

            // An unknown name clears the widget, and its art is gone after a frame. The asset
            // stays loaded because the second widget still shows Ruby.
            first.SetCharm("NoSuchCharm");
            EngineLoop.Frame();
            Assert.Null(first.CharmDesc);
            Assert.True(art == null);
            Assert.True(loaded.ContainsKey("Charm_Ruby"));

            // Clearing the last widget that shows Ruby unloads its asset.
            second.ClearCharm();
            Assert.False(loaded.ContainsKey("Charm_Ruby"));

            int completed = 0, failures = 0;
            Action onComplete = () => completed++;
            Action onFailure = () => failures++;
            CharmWidget.OnAllCharmsDownloadComplete += onComplete;
            CharmWidget.OnAllCharmsDownloadFailure += onFailure;
            // With every charm's art available, the bulk download completes at once: the complete
            // event fires once and progress reads 1.
            CharmWidget.DownloadAllCharms();
            Assert.Equal(1, completed);
            Assert.Equal(1f, CharmWidget.GetCurrentAllCharmsDownloadProgress());

            // Two charms whose art is not packaged: one failure is reported and loading stops.
            CharmList.GetCharmDescription("Sun").largeConceptID = "Charm_NotShipped";
            CharmList.GetCharmDescription("Pearl").largeConceptID = "Charm_AlsoNotShipped";
            // Two charms now point at art that cannot be found. After the run, failure has fired
            // once and completion has not fired again. Every later SetCharm is refused, leaving no
            // description and no art.
            CharmWidget.DownloadAllCharms();
            EngineLoop.Run(0.5f);
            // The events are static, so the handlers are removed to keep them from outliving this
            // test.
            CharmWidget.OnAllCharmsDownloadComplete -= onComplete;
            CharmWidget.OnAllCharmsDownloadFailure -= onFailure;
            Assert.Equal(1, failures);
            Assert.Equal(1, completed);
            Assert.True(CharmWidget.GetAllCharmsDownloadFailure());
            first.SetCharm("Ruby");
            Assert.Null(first.CharmDesc);
            Assert.Null(first.Get("charmObject"));
        }

        [Fact]
        public void TheSoundBankIsUnloadedWithTheCharmsLastWidgetWhicheverLoadedIt()
        {
            // Frown's art is given an audio asset reference holding a bank, so showing Frown
            // involves a sound bank. The first widget shows it first, but it is the second widget
            // that clears last.
            AssetBundleManager.Instance.LoadAsset<GameObject>("Charm_Frown", (id, asset) => ((GameObject)asset).AddComponent<LanroNix.Audio.AudioAssetReference>().audioAsset = new TextAsset("bank"));
            CharmWidget first = Widget("First"), second = Widget("Second");
            first.SetCharm("Frown");
            second.SetCharm("Frown");
            first.ClearCharm();
            second.ClearCharm();

            // soundBanksLoaded is private and static, so it is read by reflection. Frown's entry
            // must be false once no widget shows it.
            var banks = (Dictionary<CharmDescription, bool>)typeof(CharmWidget).GetField("soundBanksLoaded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.False(banks[CharmList.GetCharmDescription("Frown")]);
        }

        [Fact]
        public void CharmTagShowsTheTagAndRecordsWhatTheKeyboardCloses()
        {
            Unlock("Ruby");
            // The tag opens its keyboard through this dialog manager, which makes the keyboard its
            // last child.
            DialogManager dialogs = SceneBuilder.Add<DialogManager>("Dialogs");
            CharmTagDisplay tag = SceneBuilder.Add<CharmTagDisplay>("CharmTag");
            tag.charmGrid = SceneBuilder.Add<HorizontalLayoutGroup>("Grid", tag);
            tag.charmPrefab = widgetPrefab.gameObject;
            // The inactive keyboard serves as the prefab that the tag clones on each click.
            tag.keyboardPrefab = Keyboard(false).gameObject;
            tag.editText = new GameObject("EditText");
            tag.editText.transform.SetParent(tag.transform, false);
            var used = new List<PlayerUsedCharms>();
            // Records every PlayerUsedCharms event, so the test can check that one Equip and then
            // a Removed are raised.
            App.Instance.EventManager.RegisterListenerForEvent<PlayerUsedCharms>(used.Add);
            EngineLoop.Frame();

            // With no saved tag, the tag shows its edit text and hides its charm grid.
            tag.SetPlayerID(null, true);
            Assert.True(tag.editText.activeSelf);
            Assert.False(tag.charmGrid.gameObject.activeSelf);

            tag.OnClick();
            EngineLoop.Run(1f);
            CharmKeyboard keyboard = dialogs.transform.GetChild(dialogs.transform.childCount - 1).GetComponent<CharmKeyboard>();
            Shown(Container(keyboard, "Gems"), "Ruby").OnClick();
            keyboard.inputField.OnSpaceClicked();
            keyboard.OnCloseClick();
            EngineLoop.Frame();

            // The saved tag keeps the trailing space. The grid shows one widget per entry, and the
            // space widget has no description.
            Assert.Equal(new[] { "Ruby", " " }, SocialTrackedData.instance.GetCharmTag(null));
            Assert.Equal(PlayerUsedCharms.SubType.Equip, used.Single().subType);
            Assert.False(tag.editText.activeSelf);
            Assert.True(tag.charmGrid.gameObject.activeSelf);
            List<CharmWidget> shown = Enumerable.Range(0, tag.charmGrid.transform.childCount)
                .Select(i => tag.charmGrid.transform.GetChild(i).GetComponent<CharmWidget>()).ToList();
            Assert.Equal(2, shown.Count);
            Assert.Equal("Ruby", shown[0].CharmDesc.name);
            Assert.Null(shown[1].CharmDesc);

            // Reopening loads the saved tag back into the input field. Clearing it and closing
            // saves an empty tag, raises Removed and empties the grid.
            tag.OnClick();
            EngineLoop.Run(1f);
            keyboard = dialogs.transform.GetChild(dialogs.transform.childCount - 1).GetComponent<CharmKeyboard>();
            Assert.Equal(new[] { "Ruby", " " }, Names(keyboard.inputField.GetDisplayedCharms()));
            keyboard.inputField.Clear();
            keyboard.OnCloseClick();
            EngineLoop.Frame();

            Assert.Empty(SocialTrackedData.instance.GetCharmTag(null));
            Assert.Equal(PlayerUsedCharms.SubType.Removed, used.Last().subType);
            Assert.True(tag.editText.activeSelf);
            Assert.Equal(0, tag.charmGrid.transform.childCount);
        }

        [Fact]
        public void RecentsCountUnknownIdsAndSpacesTowardTwelveBeforeTheTopUp()
        {
            // Every charm is owned. The recents hold Smile, a space and an id with no charm.
            Unlock(CharmList.instance.AllItems.Select(c => c.name).ToArray());
            App.LocalPlayer.Profile.AddRecentlyUsedCharms(new List<string> { "Smile", " ", "Retired" });
            CharmKeyboard keyboard = Keyboard();

            EngineLoop.Run(1f);

            // All three saved recents count toward twelve, but only Smile is shown. That leaves 12
            // − 3 = 9 slots, topped up with owned charms from Ruby to Laugh, for ten widgets.
            Assert.Equal(new[] { "Smile", "Ruby", "Sapphire", "Emerald", "Topaz", "Amethyst", "Diamond", "Pearl", "Wink", "Laugh" },
                Names(Container(keyboard, "RecentlyUsed").GetCharmWidgets().Select(w => w.CharmDesc)));
        }

        [Fact]
        public void ClosingWhileAProfileIsOpenPlaysTheExitToProfile()
        {
            // With a profile dialog in the scene, closing plays the exit-to-profile sound instead
            // of the exit to inventory.
            SceneBuilder.Add<ProfileDialog>("Profile");
            CharmKeyboard keyboard = Keyboard();
            EngineLoop.Run(1f);

            keyboard.OnCloseClick();
            EngineLoop.Frame();

            Assert.Equal(AudioEventList.PLAY_CHARMS_EXITKEYBOARD_TOPROFILE, App.SoundManager.LastSoundEvent);
        }
    }
}
