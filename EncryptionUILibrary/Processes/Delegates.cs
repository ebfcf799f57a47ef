using System.Windows.Forms;

namespace EncryptionUILibrary.Processes
{
    /// <summary>Resets the user's encryption password; gives the web service's reply.</summary>
    public delegate string ResetPasswordInvoke();

    /// <summary>Sends a password to the web service; gives its reply.</summary>
    public delegate string ChangePasswordInvoke(string password);

    /// <summary>Shows the wrong-password window of the demonstration.</summary>
    public delegate DialogResult ShowPasswordErrorWindow();

    /// <summary>Shows the wrong-user-name window of the demonstration.</summary>
    public delegate DialogResult ShowUserErrorWindow();
}
