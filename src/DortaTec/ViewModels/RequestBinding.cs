/*
 * Request fields numbered 0 to 8 in declaration order; Undefined at 9 follows Filename directly.
 */
namespace DortaTec.ViewModels
{
    public enum RequestBinding
    {
        StartTime,
        Telefon,
        ContactData,
        State,
        ErrorDescription,
        Doing,
        Equipment,
        Attachment,
        Filename,
		Undefined = 9

	}

}
