/*
 * Request line kinds numbered 0 to 5; Undefined is 6, directly after Button.
 */
namespace DortaTec.ViewModels
{
    public enum RequestLineType
    {
        Text,
        Editor,
        Dropdown,
        Attachment,
        Comment,
        Button,
		Undefined = 6

	}
}
