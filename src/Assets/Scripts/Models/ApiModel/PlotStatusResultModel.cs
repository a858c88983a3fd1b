/*
 * Holds the API shape of a plot status: an id, a name and a color string.
 */
namespace BraviLor.Scripts.Models.ApiModel
{
    public class PlotStatusResultModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
    }
}
