using System;

namespace DortaTec.Services
{
    /// <summary>
    /// Nimmt alle Meldungen der App entgegen.
    /// It is called from any thread and never waits for the user: each message is written with its
    /// title to the log of the running program.
    /// </summary>
    public class InfoBox
    {
        static InfoBox defaultBox;

        /// <summary>
        /// Gets the default message box. It is created on first access and is always the Android box.
        /// </summary>
        public static InfoBox DefaultBox
        {
            get
            {
                if (defaultBox == null)
                {
                    defaultBox = new Droid.Services.InfoBoxDroid();
                }
                return defaultBox;
            }
        }

        public virtual void ShowMessage(string message, string title)
        {
            Console.Error.WriteLine("[{0:HH:mm:ss}] {1}: {2}", DateTime.Now, title, message);
        }

        /// <summary>
        /// Shows an exception with its type and message.
        /// </summary>
        public void ShowMessage(Exception exception)
        {
            ShowMessage(exception.Message, exception.GetType().Name);
        }
    }
}
