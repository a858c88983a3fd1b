/*
 * Bundles a development's styling: wall, tablet and menu themes, extra properties, assets, and one
 * theme per availability status.
 */
using System.Collections.Generic;

namespace BraviLor.Scripts.Models
{
    public class Theme
    {
        public int Id { get; set; }
        public WallModeTheme WallModeTheme { get; set; }
        public TabletModeTheme TabletTheme { get; set; }
        public MenuTheme MenuTheme { get; set; }
        public AdditionalThemeProperties AdditionalThemeProperties { get; set; }
        public ThemeAssets themeAssets { get; set; }
        public List<AvailabilityStatusTheme> AvailabilityStatusThemeList { get; set; }
    }
    
    
}
