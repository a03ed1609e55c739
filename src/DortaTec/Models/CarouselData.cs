/*
 * Plain data holder pairing a title with a name, both freely settable.
 */
namespace DortaTec.Models
{
    public class CarouselData
    {
        public string Title { get; set; }
        public string Name { get; set; }
    }
}
