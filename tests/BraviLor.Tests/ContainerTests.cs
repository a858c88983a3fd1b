/*
 * Drives the player scene in wall mode through menu taps, touches and simulated two-finger
 * gestures, then checks the image, video, gallery and web container views by their visible screen
 * rectangles, child components and media state. The small helpers share one pattern: a test opens
 * content through the menu, picks the front-most view of a type, reads its rectangle from the
 * display snapshot and compares it within a tolerance. The last two tests call the sizing,
 * clamping, angle and pivot extension methods directly, with worked numbers and no menu.
 */
using BraviLor.Player;
using BraviLor.Scripts.Core;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.Views;
using BraviLor.Scripts.Views.Container.Gallery;
using Lean.Touch;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;
using Xunit;
using Object = UnityEngine.Object;
using Touch = BraviLor.Player.Touch;

namespace BraviLor.Tests
{
    // The image, video, gallery and web containers, the container window, and their rules, on development 1 in the player's scene.
    public class ContainerTests
    {
        /// <summary>
        /// Returns the scene objects so a test can reach the container prefabs; most tests call it
        /// only for its side effect of entering wall mode.
        /// </summary>
        private static SceneObjects Wall() => World.WallMode();

        /// <summary>
        /// Always taps Menu first, then each label in the given order, then waits one second before
        /// the caller inspects what opened.
        /// </summary>
        private static void Open(params string[] labels)
        {
            World.Tap("Menu");
            foreach (var label in labels) World.Tap(label);
            World.Wait(1);
        }

        /// <summary>
        /// Picks the instance with the greatest sibling index, which is the one drawn last among
        /// its siblings. The cast goes through object because T is only constrained to Object; on a
        /// type with no instances MaxBy yields null for this reference type.
        /// </summary>
        private static T One<T>() where T : Object => Object.FindObjectsOfType<T>().MaxBy(v => ((Component)(object)v).transform.GetSiblingIndex());

        /// <summary>
        /// First throws if the component's game object is not in the visible list, so a test fails
        /// here when a container never appeared.
        /// </summary>
        private static Rect On(Component c) => Display.Visible().First(s => s.GameObject == c.gameObject).Rect;

        /// <summary>
        /// Every one of the four rectangle values must be within the tolerance (1.5 pixels by
        /// default); the message prints both rectangles.
        /// </summary>
        private static void Near(Rect expected, Rect actual, float within = 1.5f) => Assert.True(
            Mathf.Abs(expected.x - actual.x) <= within && Mathf.Abs(expected.y - actual.y) <= within &&
            Mathf.Abs(expected.width - actual.width) <= within && Mathf.Abs(expected.height - actual.height) <= within, $"{expected} != {actual}");

        /// <summary>
        /// Allows one pixel of slack past each screen edge.
        /// </summary>
        private static void OnScreen(Rect r) =>
            Assert.True(r.xMin > -1 && r.yMin > -1 && r.xMax < Screen.width + 1 && r.yMax < Screen.height + 1, $"off screen: {r}");

        /// <summary>
        /// Single throws unless exactly one toolbar button of the type exists, so a duplicate or
        /// missing button fails the test.
        /// </summary>
        private static string Icon(ContainerView view, ContainerToolbar.ButtonType type) =>
            view.GetComponentsInChildren<ContainerButton>().Single(b => b.type == type).Icon.name;

        /// <summary>
        /// Presses both fingers, then moves them in 20 equal steps, one frame each; at i = 20 the
        /// lerp factor is 1, so the fingers end exactly on a1 and b1. They are held half a second,
        /// released, and two frames let the release be processed.
        /// </summary>
        private static void Fingers(Vector2 a0, Vector2 b0, Vector2 a1, Vector2 b1)
        {
            LeanTouch.PressFinger(0, a0);
            LeanTouch.PressFinger(1, b0);
            for (var i = 1; i <= 20; i++)
            {
                PlayerLoop.Frame();
                LeanTouch.MoveFinger(0, Vector2.Lerp(a0, a1, i / 20f));
                LeanTouch.MoveFinger(1, Vector2.Lerp(b0, b1, i / 20f));
            }
            World.Wait(0.5f);
            LeanTouch.ReleaseFinger(0);
            LeanTouch.ReleaseFinger(1);
            PlayerLoop.Frame();
            PlayerLoop.Frame();
        }

        /// <summary>
        /// The texture is 600 x 800, taller than the 600 limit, so the height becomes 600 and the
        /// width 600 x 0.75 = 450; centred on 1920 x 1080 that gives x = (1920 - 450) / 2 = 735 and
        /// y = (1080 - 600) / 2 = 240.
        /// </summary>
        [Fact]
        public void ImageAssetOpensAtTheScreenCentreSizedFromItsTextureHeightKeptInRangeAspectKept()
        {
            Wall();
            Open("Brochure", "Interior");

            var view = One<ImageContainerView>();
            Near(new Rect(735, 240, 450, 600), On(view));
            var texture = view.GetComponentInChildren<RawImage>().texture;
            Assert.Equal((600, 800), (texture.width, texture.height));
            Assert.Equal(0.75f, view.GetComponentInChildren<AspectRatioFitter>().aspectRatio, 3);
        }

        [Fact]
        public void VideoOpensOnScreenSizedFromItsMetadataAtVolumeOneTenthPlayTogglesAndTheTrackSetsTheVolume()
        {
            Wall();
            Open("Brochure");
            // Tapping Video Tour four times leaves whatever video views those taps produce, and
            // the Assert.All below checks each one, not only the front view.
            for (var i = 0; i < 4; i++) World.Tap("Video Tour");
            World.Tap("Menu");
            World.Tap("Menu");

            Assert.All(Object.FindObjectsOfType<VideoContainerView>(), v =>
            {
                // tour.mp4's track header declares 1440 x 1080; fitted to a height of 600 that is 800 x 600.
                var info = v.GetComponentInChildren<MediaPlayer>().Info;
                Assert.Equal((1440, 1080), (info.GetVideoWidth(), info.GetVideoHeight()));
                // Exact equality here, not the Near tolerance: the fitted size must be whole.
                Assert.Equal((800f, 600f), (On(v).width, On(v).height));
                OnScreen(On(v));
            });
            var view = One<VideoContainerView>();
            var video = view.GetComponentInChildren<MediaPlayer>().Control;
            var track = view.GetComponentInChildren<ContainerVolumeTrack>(true);
            // The player starts playing at volume 0.1 and the hidden track already holds the same
            // value.
            Assert.Equal((0.1f, 0.1f, true), (video.GetVolume(), track.Value, video.IsPlaying()));

            // The play button's icon shows the action available next: "play" while paused, "pause"
            // while playing.
            World.Tap("pause");
            Assert.Equal((false, "play"), (video.IsPlaying(), Icon(view, ContainerToolbar.ButtonType.Play)));
            World.Tap("play");
            Assert.Equal((true, "pause"), (video.IsPlaying(), Icon(view, ContainerToolbar.ButtonType.Play)));

            World.Tap("volume");
            // Dragging 60 pixels up from the foreground centre must raise the track above 0.4, and
            // the player's volume must then match the track to three decimals.
            Touch.Drag(World.Shown("Foreground").Centre, new Vector2(0, 60));
            Assert.True(track.Value > 0.4f, "track " + track.Value);
            Assert.Equal(track.Value, video.GetVolume(), 3);
        }

        [Fact]
        public void GalleryShowsPagesOfThreeByTwoThumbnailsWithTitlesAndTexturesAndAThumbnailOpensItsImageOrVideo()
        {
            Wall();
            Open("Gallery");
            World.Tap("Menu");
            var gallery = One<GalleryContainerView>();
            // Moving the gallery to the origin gives it a known place before the visible titles
            // and images are read.
            gallery.Position = Vector2.zero;
            World.Wait(0.5f);

            Assert.Equal("Gallery", gallery.GalleryTitle);
            Assert.Equal(2, gallery.GetComponentsInChildren<GalleryPage>().Length);
            var shown = Display.Visible();
            var titles = shown.Where(s => s.Path.EndsWith("GalleryThumbnail/Title")).ToList();
            Assert.Equal(new[] { "Riverside walk", "Kitchen", "Panorama", "Living room", "Bathroom", "Garden" }, titles.Select(t => t.Text));
            // A title more than 100 pixels below the first one counts as the second row, so the
            // six titles must split three and three.
            Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, titles.Select(t => titles[0].Rect.y - t.Rect.y > 100 ? 1 : 0));
            Assert.True(titles[0].Rect.x < titles[1].Rect.x && titles[1].Rect.x < titles[2].Rect.x && titles[3].Rect.x == titles[0].Rect.x);
            // Each thumbnail image's detail reads "texture WxH"; stripping the prefix leaves the
            // texture sizes in thumbnail order.
            Assert.Equal(new[] { "800x600", "600x800", "1024x512", "640x480", "512x512", "1200x800" },
                shown.Where(s => s.Path.EndsWith("Frame/Image")).Select(s => s.Detail.Replace("texture ", "")));

            // Dragging up from the Garden thumbnail reveals the items tapped next, one opening an
            // image and one a video.
            Touch.Drag(World.Shown("Garden").Centre, new Vector2(0, 400));
            World.Tap("Street view");
            Assert.Equal(600, One<ImageContainerView>().GetComponentInChildren<RawImage>().texture.height);
            World.Tap("Video tour");
            Assert.EndsWith("tour.mp4", One<VideoContainerView>().GetComponentInChildren<MediaPlayer>().MediaPath.Path);
        }

        [Fact]
        public void WebAssetUrlLoadsOnceInitializedToolbarWalksTheHistoryAndPageMessagesAndFocusDriveFullscreenAndKeyboard()
        {
            Wall();
            Open("Website");
            var view = One<WebContainerView>();
            // The web view is the mock, which records its history, current URL and load count for
            // the checks below.
            var page = (MockWebView)view.GetComponentInChildren<CanvasWebViewPrefab>().WebView;
            // A history of just the API URL means the page loaded once, and no loading indicator
            // remains.
            Assert.Equal(new[] { Api.Url }, page.History);
            Assert.Null(World.Shown("loading"));

            page.LoadUrl(Api.Url + "brochure");
            World.Tap("back");
            Assert.Equal(Api.Url, page.Url);
            World.Tap("forward");
            Assert.Equal(Api.Url + "brochure", page.Url);
            var loads = page.LoadCount;
            World.Tap("refresh");
            // Refresh must cause exactly one more load.
            Assert.Equal(loads + 1, page.LoadCount);

            // The page's Fullscreen message fills 1920 x 1080; NormalScreen returns to 1000 x 700
            // centred, at (1920 - 1000) / 2 = 460 and (1080 - 700) / 2 = 190.
            page.EmitMessage("Fullscreen");
            World.Wait(0.5f);
            Near(new Rect(0, 0, 1920, 1080), On(view));
            page.EmitMessage("NormalScreen");
            World.Wait(0.5f);
            Near(new Rect(460, 190, 1000, 700), On(view));

            // Focusing an input field in the page shows the on-screen keyboard and unfocusing
            // hides it.
            page.FocusInputField(true);
            Assert.NotNull(World.Shown("Keyboard"));
            page.FocusInputField(false);
            Assert.Null(World.Shown("Keyboard"));
        }

        [Fact]
        public void WindowGestureMovesScalesTurnsThenSnapsOnScreenFullscreenGoesAndReturnsATouchBringsToFrontCloseAnimatesOut()
        {
            Wall();
            Open("Website", "Welcome");
            World.Tap("Menu");
            var image = One<ImageContainerView>();
            var web = One<WebContainerView>();

            Touch.Gesture(new Vector2(960, 540), 100, new Vector2(-1000, -600), 2, 35);
            // Read straight after the gesture the angle is still turned; after the wait it must
            // have snapped back.
            Assert.InRange(image.Angle, 5, 35);
            World.Wait(1.5f);
            var rest = On(image);
            // The remainder test accepts angles just above 0 or just below 360, so a snap to 0 or
            // 360 both pass.
            Assert.True(image.Angle % 360 is < 0.01f or > 359.99f, "not snapped: " + image.Angle);
            Assert.Equal(600, rest.height, 1);
            Assert.True(rest.center.x < 760, "not moved: " + rest);
            OnScreen(rest);

            // Fullscreen fills the screen, and leaving it must restore the same resting rectangle.
            World.Tap("fullscreen");
            Near(new Rect(0, 0, 1920, 1080), On(image));
            World.Tap("exit-fullscreen");
            Near(rest, On(image));

            // The point (1300, 850) lies inside the web container's normal rectangle (460 to 1460
            // by 190 to 890), so touching it must move the web view above the image.
            Touch.Tap(new Vector2(1300, 850));
            Assert.True(web.transform.GetSiblingIndex() > image.transform.GetSiblingIndex());

            Touch.Tap(World.Shown("close").Centre);
            // Right after close the height is between 1 and 699, strictly below the 700 normal
            // height, so the view is mid-animation; half a second later it is gone and the image
            // view remains.
            Assert.InRange(web.Size.y, 1, 699);
            World.Wait(0.5f);
            Assert.Null(Object.FindObjectOfType<WebContainerView>());
            Assert.NotNull(Object.FindObjectOfType<ImageContainerView>());
        }

        [Fact]
        public void TwoFingersPinchAndTwistOnlyTheContainerBothStartOnAboutTheirCentre()
        {
            Wall();
            Open("Website", "Welcome");
            World.Tap("Menu");
            var image = One<ImageContainerView>();
            var web = One<WebContainerView>();
            var (imageAt, webAt) = (On(image), On(web));

            // The two fingers do not start on the same container, so neither view may move, scale
            // or turn.
            Fingers(new Vector2(1000, 500), new Vector2(1436, 214), new Vector2(800, 400), new Vector2(1436, 400));
            Near(imageAt, On(image));
            Near(webAt, On(web));

            // The fingers start 100 pixels either side of (800, 600) and end 110 pixels either
            // side, turned 20 degrees, so the image should turn 20 degrees and scale by 220 / 200
            // = 1.1, giving 1.1 x 512 = 563.2 high.
            var centre = new Vector2(800, 600);
            // The point's position as a fraction of the image's rectangle, used below to find the
            // same point on the turned image.
            var local = (centre - imageAt.position) / imageAt.size;
            var arm = new Vector2(110, 0).Rotate(20);
            Fingers(centre - new Vector2(100, 0), centre + new Vector2(100, 0), centre - arm, centre + arm);
            Assert.Equal(20, image.Angle, 0);
            Assert.Equal(1.1f * 512, image.Size.y, 0);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so c[3] - c[0]
            // runs along the bottom edge and c[1] - c[0] up the left edge; the rebuilt point must
            // stay within 2 pixels of the fingers' centre.
            var c = new Vector3[4];
            ((RectTransform)image.transform).GetWorldCorners(c);
            var under = c[0] + (c[3] - c[0]) * local.x + (c[1] - c[0]) * local.y;
            Assert.True(Vector3.Distance(centre, under) < 2, "moved from the centre: " + under);
            Near(webAt, On(web));
        }

        [Fact]
        public void AGalleryWhoseAssetsAreNotAListOpensItsPages()
        {
            Wall();
            // Replaces each gallery's asset collection with an array, so opening must work with a
            // collection type other than a list.
            foreach (var gallery in Object.FindObjectOfType<WallModeCanvasView>().ViewModel.Galleries) gallery.Assets = gallery.Assets.ToArray();
            Open("Gallery");
            Assert.Equal(2, One<GalleryContainerView>().GetComponentsInChildren<GalleryPage>().Length);
        }

        [Fact]
        public void DestroyingOneContainerLeavesAnotherContainersAnimationRunning()
        {
            Wall();
            Open("Website", "Welcome");
            var image = One<ImageContainerView>();
            // The image starts its fullscreen animation and the web view is destroyed in the same
            // frame; after a second the image must still have reached full screen.
            image.ToggleFullscreen();
            Object.Destroy(One<WebContainerView>().gameObject);
            World.Wait(1);
            Near(new Rect(0, 0, 1920, 1080), On(image));
        }

        [Fact]
        public void GalleryPagesHoldSixThumbnailsSoSevenItemsMakeTwoPagesAndTwelveTwoFullOnes()
        {
            var scene = Wall();
            var parent = Object.FindObjectOfType<WallModeCanvasView>().transform;
            // Each case is items, expected pages and thumbnails on the last page: 7 gives 6 + 1,
            // 12 gives 6 + 6, and 0 gives no page at all, where LastOrDefault is null and the
            // count falls back to 0.
            foreach (var (items, pages, onLast) in new[] { (7, 2, 1), (12, 2, 6), (0, 0, 0) })
            {
                // The same view model is reused across cases; only its navigation items are
                // replaced before a fresh gallery view is built from the prefab.
                var model = ServiceLocator.Instance.GalleryContainerViewModel;
                model.NavigationItems = Enumerable.Range(1, items)
                    .Select(i => new NavigationItem { Name = "Item " + i, Order = i, Asset = new CachedAsset { CachedUrl = $"item{i}.mp4" } }).ToList();
                var view = Object.Instantiate(scene.ContainerPrefabs["Gallery"], parent).GetComponent<GalleryContainerView>();
                view.Init(model);

                var shown = view.GetComponentsInChildren<GalleryPage>();
                Assert.Equal(pages, shown.Length);
                Assert.Equal(onLast, shown.LastOrDefault()?.GetComponentsInChildren<GalleryThumbnailView>().Length ?? 0);
            }
        }

        [Fact]
        public void FitYKeepsTheAspectWithHeight400To600AndClampPositionKeepsAPlainOrTurnedRectOnScreen()
        {
            // FitY keeps the aspect while bringing the height into 400 to 600: 600 x 800 becomes
            // 600 high and 450 wide, 400 x 200 becomes 400 high and 800 wide, and 1024 x 512 is
            // already in range and stays.
            Assert.Equal(new Vector2(450, 600), new Vector2(600, 800).FitY(400, 600));
            Assert.Equal(new Vector2(800, 400), new Vector2(400, 200).FitY(400, 600));
            Assert.Equal(new Vector2(1024, 512), new Vector2(1024, 512).FitY(400, 600));

            Vector2 size = new(600, 400), screen = new(1920, 1080);
            // With a 600 x 400 rectangle on 1920 x 1080, x is kept in 0 to 1320 and y in 0 to 680,
            // so (-50, 900) becomes (0, 680) and (1500, -10) becomes (1320, 0).
            Assert.Equal(new Vector2(100, 200), new Vector2(100, 200).ClampPosition(size, Vector2.zero, screen));
            Assert.Equal(new Vector2(0, 680), new Vector2(-50, 900).ClampPosition(size, Vector2.zero, screen));
            Assert.Equal(new Vector2(1320, 0), new Vector2(1500, -10).ClampPosition(size, Vector2.zero, screen));
            // A negative width is a rectangle reaching left of its position, so x must be at least
            // 400; with a height of 600, y 900 is brought down to 1080 - 600 = 480.
            Assert.Equal(new Vector2(400, 480), new Vector2(100, 900).ClampPosition(new Vector2(-400, 600), Vector2.zero, screen));
        }

        [Fact]
        public void AngleSnapsToTheNearestQuarterTurnReachedTheShortWayAndSetPivotLeavesTheRectInPlace()
        {
            // SnapAngle goes to the nearest multiple of 90: 44 to 0, 46 to 90, 300 to 270, and 350
            // to 360 rather than 0.
            Assert.Equal(new[] { 0f, 90f, 270f, 360f }, new[] { 44f, 46f, 300f, 350f }.Select(a => a.SnapAngle()));
            // ClosestDestinationDegrees shifts the receiver by whole turns to within 180 degrees
            // of the argument: 0 near 350 is 360, 270 near 10 is -90, 90 near 300 is 450, and 90
            // near 100 stays 90.
            Assert.Equal(new[] { 360f, -90f, 450f, 90f },
                new[] { (0f, 350f), (270f, 10f), (90f, 300f), (90f, 100f) }.Select(p => p.Item1.ClosestDestinationDegrees(p.Item2)));

            World.Fresh();
            var rt = new GameObject("Rect").AddComponent<RectTransform>();
            rt.pivot = Vector2.zero;
            rt.sizeDelta = new Vector2(400, 200);
            rt.anchoredPosition = new Vector2(300, 100);
            // The rectangle is turned 30 degrees, so changing the pivot must also move its
            // position for all four world corners to stay within 0.01 of where they were.
            rt.rotation = Quaternion.Euler(0, 0, 30);
            Vector3[] before = new Vector3[4], after = new Vector3[4];
            rt.GetWorldCorners(before);
            rt.SetPivot(new Vector2(0.25f, 0.75f));
            rt.GetWorldCorners(after);
            Assert.Equal(new Vector2(0.25f, 0.75f), rt.pivot);
            Assert.All(Enumerable.Range(0, 4), i => Assert.True(Vector3.Distance(before[i], after[i]) < 0.01f, $"{before[i]} -> {after[i]}"));
        }
    }
}
