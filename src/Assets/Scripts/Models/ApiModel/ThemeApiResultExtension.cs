/*
 * Builds a Theme from the API theme model. It turns each hex color string into a color through
 * ConvertFromHexCode and fills the wall, tablet and menu sections, the status list, the extra
 * properties and the asset download URLs. Every nested section of the model must be non-null,
 * because each one is dereferenced without a check.
 */
using System.Collections.Generic;
using BraviLor.Scripts.Utilities;

namespace BraviLor.Scripts.Models.ApiModel
{
    public static class ThemeApiResultExtension
    {
        public static Theme ThemeFromAPI(this ThemeApiResultModel model)
        {
            var theme = new Theme();
            theme.WallModeTheme = new WallModeTheme();
            // For wall mode, the primary color comes from a nested object and the other colors are
            // plain hex strings on the container section.
            theme.WallModeTheme.Primary = model.Container.PrimaryApiResultModel.Color.ConvertFromHexCode();
            theme.WallModeTheme.Secondary = model.Container.Secondary.ConvertFromHexCode();
            // The stroke width is copied unchanged, and only its color goes through hex
            // conversion.
            theme.WallModeTheme.Stroke = new Stroke()
            {
                Color = model.Container.StrokeApiResultModel.Color.ConvertFromHexCode(),
                Width = model.Container.StrokeApiResultModel.Width
            };

            theme.WallModeTheme.Text = model.Container.Text.ConvertFromHexCode();
            theme.WallModeTheme.ToolbarPrimary = model.Container.ToolbarPrimary.ConvertFromHexCode();
            theme.WallModeTheme.ToolbarSecondary = model.Container.ToolbarSecondary.ConvertFromHexCode();
            theme.TabletTheme = new TabletModeTheme()
            {
                Primary = model.Tablet.PrimaryApiResultModel.Color.ConvertFromHexCode(),
                Text = model.Tablet.Text.ConvertFromHexCode(),
                Secondary = model.Tablet.Secondary.ConvertFromHexCode(),
                TopBar = model.Tablet.TopBar.ConvertFromHexCode()
            };

            // Adds one status theme per API status, in the order received.
            theme.AvailabilityStatusThemeList = new List<AvailabilityStatusTheme>();
            foreach (var status in model.StatusList)
            {
                theme.AvailabilityStatusThemeList.Add(new AvailabilityStatusTheme()
                {
                    Color = status.Color.ConvertFromHexCode(),
                    Name = status.Name,
                    Id = status.Id
                });
            }

            // Each asset line sets DownloadUrl on an object that ThemeAssets already holds; the
            // nested initializer syntax does not create a new CachedAsset. Those members must
            // therefore already exist when ThemeAssets is constructed.
            theme.themeAssets = new ThemeAssets()
            {
                BackgroundImage =
                {
                    DownloadUrl = model.ImagesApiResultModel.BackgroundImageUrl
                },
                TabletLogo =
                {
                    DownloadUrl = model.ImagesApiResultModel.TabletLogoUrl
                },
                WallLogo =
                {
                    DownloadUrl = model.ImagesApiResultModel.WallLogoUrl
                },
                TabletIdleVideo =
                {
                    DownloadUrl = model.ImagesApiResultModel.TabletIdleVideoUrl
                },
                WallBackgroundVideo =
                {
                    DownloadUrl = model.ImagesApiResultModel.WallBackgroundVideoUrl
                },
                WallIdleVideo =
                {
                    DownloadUrl = model.ImagesApiResultModel.WallIdleVideoUrl
                }
            };

            theme.MenuTheme = new MenuTheme();
            theme.MenuTheme.Primary = model.MenuAPIResultModel.PrimaryApiResultModel.Color.ConvertFromHexCode();
            theme.MenuTheme.Secondary = model.MenuAPIResultModel.Secondary.ConvertFromHexCode();
            theme.MenuTheme.Stroke = new Stroke()
            {
                Color = model.MenuAPIResultModel.StrokeApiResultModel.Color.ConvertFromHexCode(),
                Width = model.MenuAPIResultModel.StrokeApiResultModel.Width
            };
            theme.MenuTheme.Text = model.MenuAPIResultModel.Text.ConvertFromHexCode();
            theme.MenuTheme.SelectedText = model.MenuAPIResultModel.SelectedText.ConvertFromHexCode();
            // The menu logo reuses the wall logo URL. It sets DownloadUrl on the MenuLogo object
            // that MenuTheme already holds.
            theme.MenuTheme.MenuLogo.DownloadUrl = model.ImagesApiResultModel.WallLogoUrl;


            theme.AdditionalThemeProperties = new AdditionalThemeProperties()
            {
                InteractiveRegion = model.ExtraApiResultModel.InteractiveRegion.ConvertFromHexCode(),
                MediaBackground = model.ExtraApiResultModel.MediaBackground.ConvertFromHexCode()
            };

            return theme;
        }
    }
}
