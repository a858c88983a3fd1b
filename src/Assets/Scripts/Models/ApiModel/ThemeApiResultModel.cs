/*
 * Defines the JSON shape of the theme response, deserialized through Newtonsoft.Json. JsonProperty
 * attributes map the camelCase keys onto these members, even where a member name differs from its
 * key, such as "menu" mapping to MenuAPIResultModel. The colors arrive as hex strings, while
 * primary and stroke come as small nested objects. ThemeApiResultExtension reads this structure to
 * build the app's Theme.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BraviLor.Scripts.Models.ApiModel
{
    public class ThemeApiResultModel
    {
        /// <summary>
        /// Id has no JsonProperty, so Newtonsoft matches it by name, and that default matching is
        /// case-insensitive.
        /// </summary>
        public int Id { get; set; }

        [JsonProperty("container")] public ContainerColorsApiResultModel Container { get; set; }
        [JsonProperty("tablet")] public TabletColorsApiResultModel Tablet { get; set; }
        [JsonProperty("menu")] public MenuApiResultModel MenuAPIResultModel { get; set; }
        [JsonProperty("extra")] public ExtraApiResultModel ExtraApiResultModel { get; set; }
        [JsonProperty("images")] public ImagesApiResultModel ImagesApiResultModel { get; set; }
        /// <summary>
        /// Each status entry carries its own id, name and hex color.
        /// </summary>
        [JsonProperty("statusList")] public List<PlotStatusApiResult> StatusList { get; set; }
    }

    /// <summary>
    /// The menu section adds a selected-text color on top of the colors shared with the container
    /// section.
    /// </summary>
    public class MenuApiResultModel
    {
        [JsonProperty("primary")] public PrimaryApiResultModel PrimaryApiResultModel { get; set; }
        [JsonProperty("secondary")] public string Secondary { get; set; }
        [JsonProperty("text")] public string Text { get; set; }
        [JsonProperty("selectedText")] public string SelectedText { get; set; }
        [JsonProperty("stroke")] public StrokeApiResultModel StrokeApiResultModel { get; set; }
    }

    /// <summary>
    /// The tablet section has a top bar color in place of toolbars and a stroke.
    /// </summary>
    public class TabletColorsApiResultModel
    {
        [JsonProperty("primary")] public PrimaryApiResultModel PrimaryApiResultModel { get; set; }
        [JsonProperty("secondary")] public string Secondary { get; set; }
        [JsonProperty("topbar")] public string TopBar { get; set; }
        [JsonProperty("text")] public string Text { get; set; }
    }

    public class ContainerColorsApiResultModel
    {
        [JsonProperty("primary")] public PrimaryApiResultModel PrimaryApiResultModel { get; set; }
        [JsonProperty("secondary")] public string Secondary { get; set; }
        [JsonProperty("toolbarPrimary")] public string ToolbarPrimary { get; set; }
        [JsonProperty("toolbarSecondary")] public string ToolbarSecondary { get; set; }
        [JsonProperty("text")] public string Text { get; set; }
        [JsonProperty("stroke")] public StrokeApiResultModel StrokeApiResultModel { get; set; }
    }

    public class PlotStatusApiResult
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("color")] public string Color { get; set; }
    }

    public class ExtraApiResultModel
    {
        [JsonProperty("mediaBackground")] public string MediaBackground { get; set; }

        [JsonProperty("interactiveRegion")] public string InteractiveRegion { get; set; }
    }

    /// <summary>
    /// The asset URLs are public fields rather than properties, and Newtonsoft populates public
    /// fields through JsonProperty as well.
    /// </summary>
    public class ImagesApiResultModel
    {
        [JsonProperty("backgroundImageUrl")] public string BackgroundImageUrl;

        [JsonProperty("wallBackgroundVideoUrl")]
        public string WallBackgroundVideoUrl;

        [JsonProperty("wallIdleVideoUrl")] public string WallIdleVideoUrl;

        [JsonProperty("tabletIdleVideoUrl")] public string TabletIdleVideoUrl;
        [JsonProperty("wallLogoUrl")] public string WallLogoUrl;
        [JsonProperty("tabletLogoUrl")] public string TabletLogoUrl;
    }

    /// <summary>
    /// Holds the primary color together with an isLinked flag.
    /// </summary>
    public class PrimaryApiResultModel
    {
        [JsonProperty("color")] public string Color { get; set; }
        [JsonProperty("isLinked")] public bool IsLinked { get; set; }
    }

    public class StrokeApiResultModel
    {
        [JsonProperty("color")] public string Color { get; set; }
        /// <summary>
        /// Width is a double and is copied to Stroke without conversion.
        /// </summary>
        [JsonProperty("width")] public double Width { get; set; }
    }
}
