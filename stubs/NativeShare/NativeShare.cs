// Stand-in for the NativeShare plugin (OS share sheet): each share is recorded in NativeShare.Shares and done.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public static readonly List<string> Shares = new List<string>();

    /// <summary>
    /// Only records and logs the share, whereas the plugin opens the OS share sheet.
    /// </summary>
    public static void Share(string body, string filePath, string url, string subject)
    {
        string share = subject + ": " + body + " " + filePath + " " + url;
        Shares.Add(share);
        Debug.Log("NativeShare: " + share);
    }

    public void ShareScreenshotWithText(string text)
    {
        Share(text, "screenshot.png", "", "");
    }
}
