/*
 * Plain data holder for an item's id, text and description, all settable.
 */
namespace DortaTec.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
