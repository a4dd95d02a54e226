// Stand-in for the Zebra link-OS SDK's Zebra.Sdk.Printer.SGD, which no registry serves: reading and writing a
// printer setting with the Set-Get-Do text commands over an open connection.
using System.Linq;
using System.Text;
using Zebra.Sdk.Comm;

namespace Zebra.Sdk.Printer
{
    /// <summary>
    /// Set-Get-Do commands: <c>! U1 getvar "name"</c> is answered with the value in double quotes,
    /// <c>! U1 setvar "name" "value"</c> and <c>! U1 do "name" "value"</c> are not answered, except a "do" that
    /// reports something (as "file.dir" does), in double quotes too.
    /// </summary>
    public static class SGD
    {
        /// <summary>Returns the printer's value of the setting ("?" for a setting it does not know).</summary>
        public static string GET(string setting, Connection connection)
        {
            return Ask("! U1 getvar \"" + setting + "\"\r\n", connection);
        }

        public static void SET(string setting, string value, Connection connection)
        {
            connection.Write(Encoding.UTF8.GetBytes("! U1 setvar \"" + setting + "\" \"" + value + "\"\r\n"));
        }

        /// <summary>Runs the action and returns what the printer answers, without the quotes.</summary>
        internal static string DO(string setting, string value, Connection connection)
        {
            return Ask("! U1 do \"" + setting + "\" \"" + value + "\"\r\n", connection);
        }

        private static string Ask(string command, Connection connection)
        {
            byte[] answer = connection.SendAndWaitForResponse(Encoding.UTF8.GetBytes(command), IsQuotedAnswer);
            string text = Encoding.UTF8.GetString(answer).Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                text = text.Substring(1, text.Length - 2);
            }

            return text;
        }

        private static bool IsQuotedAnswer(byte[] answer)
        {
            string text = Encoding.UTF8.GetString(answer).TrimEnd();
            return text.Count(c => c == '"') >= 2 && text.EndsWith("\"");
        }
    }
}
