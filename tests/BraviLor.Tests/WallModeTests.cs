/*
 * Builds the app as the player starts it, then drives it with taps and drags and reads back what
 * Display reports as visible: paths, texts, rects, sprites and colours. The tests cover the wall
 * mode screen, the list and circular menus, MenuController theming, breadcrumbs, keeping the menu
 * on screen and choosing a circular slice by angle. Helpers build small navigation trees and read
 * the list menu's names and its main button icon.
 */
using System.Reflection;
using BraviLor.Player;
using BraviLor.Scripts;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.Views;
using BraviLor.Scripts.Views.Navigation;
using BraviLor.Scripts.Views.Navigation.List;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace BraviLor.Tests
{
    // The wall mode screen and both navigation menus as the player starts them, and the rules they rest on.
    public class WallModeTests
    {
        /// <summary>
        /// A leaf item of type RoomPlanner with an empty SubNodes list.
        /// </summary>
        private static NavigationItem Item(string name) => new() { Name = name, Type = NavigationItemType.RoomPlanner, SubNodes = new() };
        private static NavigationItem Folder(string name, params NavigationItem[] subs)
        {
            // Children are numbered 1, 2, … in the order they are passed, which is the order the
            // tests later expect them to be listed.
            for (var i = 0; i < subs.Length; i++) subs[i].Order = i + 1;
            return new() { Name = name, Type = NavigationItemType.Folder, SubNodes = subs.ToList() };
        }

        /// <summary>
        /// Names of the visible list items, sorted by descending rect y so that the item with the
        /// highest y comes first; the tests read this as top to bottom.
        /// </summary>
        private static string[] Names() =>
            Display.Visible().Where(s => s.Path.EndsWith("ListNavigationItem/Name")).OrderByDescending(s => s.Rect.y).Select(s => s.Text).ToArray();

        /// <summary>
        /// When several visible elements end with the same path, the last one in Display's order is
        /// used; null if none match.
        /// </summary>
        private static Shown At(string pathEnd) => Display.Visible().LastOrDefault(s => s.Path.EndsWith(pathEnd));
        /// <summary>
        /// Sprite name of the menu's main button. The tests expect menu-next when the menu is
        /// closed, menu-close when it is open at the root, and menu-back inside a folder.
        /// </summary>
        private static string Icon() => At("MainButton/Icon").Sprite;
        /// <summary>
        /// RGBA hex of a colour, for example opaque red gives FF0000FF; a null colour throws.
        /// </summary>
        private static string Hex(Color? c) => ColorUtility.ToHtmlStringRGBA(c!.Value);
        /// <summary>
        /// The eight root items of development 1 as the API serves them, in menu order.
        /// </summary>
        private static readonly string[] RootNames = { "Brochure", "Welcome", "Gallery", "Website", "Availability", "Site Plan", "Local Area", "3D Site Plan" };

        /// <summary>
        /// Taps a screen point, then runs half a second of frames so the menu can react.
        /// </summary>
        private static void TapAt(Vector2 p)
        {
            Touch.Tap(p);
            World.Wait(0.5f);
        }

        [Fact]
        public void WallModeScreenReplacesTheCacheScreenWithBackgroundIdleVideoThemedStylesAndMenu()
        {
            ((List<TMP_Style>)typeof(TMP_StyleSheet).GetField("m_StyleList", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(TMP_Settings.GetStyleSheet())!).Clear();
            // The style sheet's list was emptied just above, so the two styles checked below must
            // come from this start-up itself.
            World.WallMode();
            Assert.DoesNotContain(Display.Visible(), s => s.Path.Contains("CacheCanvas"));
            var background = At("WallModeCanvas/Background");
            Assert.Equal(("rawimage", "texture 1920x1080"), (background.Kind, background.Detail));
            // The idle video object is inactive, yet its player already has idle.mp4 set and can
            // play.
            var idle = Object.FindObjectOfType<WallModeCanvasView>().transform.Find("IdleVideo");
            Assert.False(idle.gameObject.activeSelf);
            Assert.EndsWith("idle.mp4", idle.GetComponent<MediaPlayer>().MediaPath.Path);
            Assert.True(idle.GetComponent<MediaPlayer>().Control.CanPlay());
            Assert.Equal("<color=#2F4156FF>", TMP_Settings.GetStyleSheet().GetStyle("ContainerHeaderText").styleOpeningDefinition);
            Assert.Equal("<color=#FFFFFFFF>", TMP_Settings.GetStyleSheet().GetStyle("ContainerBodyText").styleOpeningDefinition);
            // Gold main button, shown with the closed-menu sprite.
            Assert.Equal("C9A227FF", Hex(At("ListNavigation/MainButton").Colour));
            Assert.Equal("menu-next", Icon());
        }

        [Fact]
        public void ListMenuOpensRootItemsEntersFolderGoesBackClosesOpensContentAndIsDragged()
        {
            World.WallMode();
            World.Tap("menu-next");
            Assert.Equal(RootNames, Names());
            Assert.Equal("menu-close", Icon());
            World.Tap("Brochure");
            Assert.Equal(new[] { "Exterior", "Interior", "Video Tour" }, Names());
            // The breadcrumb is each folder's name followed by " | ".
            Assert.Equal(("Brochure | ", "menu-back"), (At("Items/Title").Text, Icon()));
            World.Tap("menu-back");
            Assert.Equal(RootNames, Names());
            // At the root there is no visible title.
            Assert.Null(At("Items/Title"));
            World.Tap("menu-close");
            Assert.Empty(Names());
            Assert.Equal("menu-next", Icon());
            World.Tap("menu-next");
            World.Tap("Welcome");
            // Welcome is content rather than a folder: tapping it opens an image container with a
            // 1024x512 texture.
            Assert.Equal("texture 1024x512", At("ImageContainer/Image").Detail);
            var before = At("ListNavigation/MainButton").Centre;
            Touch.Drag(before, new Vector2(500, 100));
            World.Wait(0.5f);
            // The button must end within 11 units of its start plus the drag of (500, 100).
            Assert.True((before + new Vector2(500, 100) - At("ListNavigation/MainButton").Centre).magnitude < 11, "menu not dragged");
        }

        [Fact]
        public void CircularMenuHasASlicePerItemATapSelectsItsSliceTheCentreIsTheMainButtonAndItsCircleDragsIt()
        {
            World.WallMode(circularMenu: true);
            Touch.Drag(At("MainButton/Disc").Centre, new Vector2(600, 0));
            World.Wait(0.5f);
            var centre = At("MainButton/Disc").Centre;
            // A drag of (600, 0) that ends at (900, 540) means the closed disc started at (300,
            // 540).
            Assert.True((new Vector2(900, 540) - centre).magnitude < 11, "closed menu not dragged");
            World.Tap("MainButton");
            Assert.Equal(RootNames, Display.Visible().Where(s => s.Path.EndsWith("Slice/Content/Text")).Select(s => s.Text));
            // Eight items give eight 45° slices in menu order: slice i spans i*45 to i*45+45, so
            // Brochure spans 0..45 and Welcome spans 45..90.
            Assert.Equal(Enumerable.Range(0, 8).Select(i => $"angles={i * 45}..{i * 45 + 45}"), Display.Visible().Where(s => s.Path.EndsWith("Slice/Disc")).Select(s => s.Detail.Split(' ')[2]));
            Assert.Equal("menu-close", Icon());
            // The drag starts 240 above the centre, on the open ring rather than the disc, and
            // still moves the whole menu by (-300, 0).
            Touch.Drag(centre + new Vector2(0, 240), new Vector2(-300, 0));
            World.Wait(0.5f);
            Assert.True((centre - new Vector2(300, 0) - At("MainButton/Disc").Centre).magnitude < 11, "open menu not dragged");
            centre = At("MainButton/Disc").Centre;
            // 67.5° at radius 165 is the middle of Welcome's 45..90 slice, so its image opens;
            // 22.5° is the middle of Brochure's slice, so its folder opens.
            TapAt(centre + 165 * 67.5f.DegreeToPolarCoords());
            Assert.Equal("texture 1024x512", At("ImageContainer/Image").Detail);
            TapAt(centre + 165 * 22.5f.DegreeToPolarCoords());
            Assert.Equal(new[] { "Exterior", "Interior", "Video Tour" }, Display.Visible().Where(s => s.Path.EndsWith("Slice/Content/Text")).Select(s => s.Text));
            Assert.Equal("menu-back", Icon());
            // In a folder the centre acts as back, restoring the eight root slices; the next tap
            // at the centre closes the menu.
            TapAt(centre);
            Assert.Equal(8, Display.Visible().Count(s => s.Path.EndsWith("Slice/Disc")));
            TapAt(centre);
            Assert.Equal("menu-next", Icon());
            Assert.DoesNotContain(Display.Visible(), s => s.Path.EndsWith("Slice/Disc"));
        }

        [Fact]
        public void MenuControllerSetsTheListMenusItemAndTheme()
        {
            World.WallMode();
            MenuController.Instance.SetTheme(new MenuTheme { Primary = new Color(1, 0, 0, 1), Secondary = Color.white, Text = new Color(0, 1, 0, 1) });
            // Replaces the API's tree with a root folder holding North and South.
            MenuController.Instance.SetNavigationItem(Folder("Root", Item("North"), Item("South")));
            World.Tap("menu-next");
            Assert.Equal(new[] { "North", "South" }, Names());
            Assert.Equal("FF0000FF", Hex(At("ListNavigation/MainButton").Colour));
            // Item backgrounds take the theme's Primary colour and item names take its Text
            // colour.
            Assert.Equal(("FF0000FF", "00FF00FF"), (Hex(At("ListNavigationItem").Colour), Hex(World.Shown("North").Colour)));
        }

        [Fact]
        public void NavigationLevelFollowsTheItemsDepthSetsTheMainButtonSpriteAndTheBreadcrumbNamesEachFolder()
        {
            World.WallMode();
            var menu = Object.FindObjectOfType<FloatingListNavigation>();
            var ashby = Item("Ashby");
            // Tree: Root holds Homes and Map; Homes holds Detached and Beaumont; Detached holds
            // Ashby.
            var root = Folder("Root", Folder("Homes", Folder("Detached", ashby), Item("Beaumont")), Item("Map"));
            menu.SetData(root);
            World.Tap("menu-next");
            menu.SetData(ashby.Parent);
            // With the menu open, pointing it at Ashby's parent (Detached) goes straight to that
            // submenu, and the breadcrumb names each folder from below the root.
            Assert.Equal((NavigationLevel.SubMenu, "menu-back", "Homes | Detached | "), (menu.NavigationLevel, Icon(), menu.txtTitle.text));
            World.Tap("menu-back");
            // Back drops the last folder from the breadcrumb and lists Homes' children.
            Assert.Equal((NavigationLevel.SubMenu, "Homes | "), (menu.NavigationLevel, menu.txtTitle.text));
            Assert.Equal(new[] { "Detached", "Beaumont" }, Names());
            World.Tap("menu-back");
            // Back at the root, the title text is null and the icon becomes menu-close.
            Assert.Equal((NavigationLevel.Root, "menu-close", null), (menu.NavigationLevel, Icon(), menu.txtTitle.text));
            World.Tap("menu-close");
            menu.SetData(ashby.Parent);
            // Pointing the menu at a folder while it is closed leaves it closed.
            Assert.Equal((NavigationLevel.Closed, "menu-next"), (menu.NavigationLevel, Icon()));
        }

        [Fact]
        public void ListMenuIsKeptOnScreenWhenDraggedPastEachEdgeOrOpenedInACorner()
        {
            World.WallMode();
            // Every visible part of the list menu must lie within the 1920x1080 screen.
            void Within() => Assert.All(Display.Visible().Where(s => s.Path.Contains("ListNavigation")), s =>
                Assert.True(s.Rect.xMin >= 0 && s.Rect.yMin >= 0 && s.Rect.xMax <= 1920 && s.Rect.yMax <= 1080, $"{s} off screen"));
            Touch.Drag(At("ListNavigation/MainButton").Centre, new Vector2(4000, 3000));
            World.Wait(0.5f);
            // After this drag far past the top-right edge, all eight names are visible and must
            // fit on screen.
            Assert.Equal(8, Names().Length);
            Within();
            Touch.Drag(At("ListNavigation/MainButton").Centre, new Vector2(-4000, -3000));
            World.Wait(0.5f);
            // Dragged far past the bottom-left, the button's centre stops at (32, 32); the list
            // opened from that corner must still fit on screen.
            Assert.Equal(new Vector2(32, 32), At("ListNavigation/MainButton").Centre);
            World.Tap("menu-next");
            Assert.Equal(8, Names().Length);
            Within();
        }

        [Fact]
        public void ADestroyedCircularMenuNoLongerTakesTaps()
        {
            World.WallMode(circularMenu: true);
            var centre = At("MainButton/Disc").Centre;
            TapAt(centre);
            // The circular menu is destroyed while open; a tap on Welcome's slice must then open
            // no image container.
            Object.Destroy(Object.FindObjectOfType<CircularFloatingNavigation>().gameObject);
            TapAt(centre + 165 * 67.5f.DegreeToPolarCoords());
            Assert.Null(Object.FindObjectOfType<ImageContainerView>());
        }

        [Fact]
        public void CircularSliceIsChosenByTheTapsAngleFromZeroTo360AndOnlyWhileTheMenuIsOpen()
        {
            World.WallMode(circularMenu: true);
            var menu = Object.FindObjectOfType<CircularFloatingNavigation>();
            var opened = new List<string>();
            menu.ItemOpened += i => opened.Add(i.Name);
            // Four items give 90° slices: A 0..90, B 90..180, C 180..270, D 270..360.
            menu.SetData(Folder("Root", Item("A"), Item("B"), Item("C"), Item("D")));
            var c = At("MainButton/Disc").Centre;
            TapAt(c);
            // Angles are 0 → A, 45 → A, 90 → B, 180 → C and 270 → D, so a slice owns its starting
            // angle. (150, -1) is just under 360°, not negative, so it gives D. The taps at radius
            // 300 and 60 open nothing.
            foreach (var (dx, dy) in new[] { (150, 0), (100, 100), (0, 150), (-150, 0), (0, -150), (150, -1), (300, 0), (0, 60) })
                TapAt(c + new Vector2(dx, dy));
            Assert.Equal(new[] { "A", "A", "B", "C", "D", "D" }, opened);
            // After those last two taps the menu is closed.
            Assert.Equal(NavigationLevel.Closed, menu.NavigationLevel);
            TapAt(c + new Vector2(100, 100));
            // A tap on A's slice while the menu is closed opens nothing, so the count stays at
            // six.
            Assert.Equal(6, opened.Count);
        }
    }
}
