using System.Collections.Generic;

namespace DortaTec.Controls
{
    /// <summary>
    /// List of the attachments of a request.
    /// </summary>
    public class CustomList<T> : List<T>
    {
    }
}
