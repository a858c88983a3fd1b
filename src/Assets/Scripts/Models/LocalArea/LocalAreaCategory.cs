/*
 * App-side point-of-interest category; IsEnabled starts true when the category is built from the
 * API.
 */
namespace BraviLor.Scripts.Models.LocalArea
{
    public class LocalAreaCategory
    {
        public string Name { get; set; }
        public string Query { get; set; }
        public string Color { get; set; }
        public bool IsEnabled { get; set; }
        public int Id { get; set; }
    }
}
