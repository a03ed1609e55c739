/*
 * Holds a connection state flag together with a title and an error text.
 */
namespace EvdaVex.Connection
{
    public class ConnectionMessage
    {
        public bool ConnectionState { get; set; }

        public string TitleMessage { get; set; }

        public string ErrorMessage { get; set; }
    }
}
