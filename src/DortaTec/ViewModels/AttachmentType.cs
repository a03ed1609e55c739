/*
 * Attachment kinds numbered 0 to 4, with Undefined fixed at 9, not 5.
 */
namespace DortaTec.ViewModels
{
    public enum AttachmentType
    {
        Document,
        Photo,
        Video,
        Audio,
        Comment,
		Undefined=9

	}
}
