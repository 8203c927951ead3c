/*
 * Writes a message to the console and, when the settings dictionary has a "logme" entry, posts it
 * to that URL as form data without waiting for the reply.
 */
using System;
using System.Net;
namespace GalveRixLib
{
    public class logme
    {
        private static int counter;

        public static void SendLogAsync(string msg, string me)
        {
            Console.Write("sendlog: " + msg);
            counter++;
            try
            {
                string url = "";
                // Without a "logme" entry the method returns after the console output and sends
                // nothing.
                if (Settings.SetDict.ContainsKey("logme"))
                {
                    url = Settings.SetDict["logme"];
                }
                else
                {
                    return;
                }
                // The message is Base64-encoded; both values are escaped for the form data.
                msg = Encryption.B64Encode(msg);
                // The time field holds only the time of day to the millisecond, e.g. 14:05:09.123.
                string Params = "me=" + Uri.EscapeDataString(me) +
                    "&msg=" +
                    Uri.EscapeDataString(msg) +
                    "&time=" +
                    DateTime.Now.ToString("HH:mm:ss.fff");

                using (var wc = new WebClient())
                {
                    wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    // Sends the credentials of the account the process runs under.
                    wc.UseDefaultCredentials = true;
                    wc.UploadStringCompleted += Wc_UploadStringCompleted;
                    wc.UploadStringAsync(new Uri(url), Params);
                }
            }
            catch (Exception e)
            {
                // Errors raised in the try block, such as a malformed URL, are printed here
                // instead of reaching the caller.
                Console.WriteLine(e.ToString());
            }

        }

        private static void Wc_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {

        }
    }
}
