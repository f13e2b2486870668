// Stand-in for the system file dialogs (SFB.StandaloneFileBrowser): the dialog's title goes to the
// host, which answers with the next typed line; an empty line or the end of input cancels. As the
// system's dialogs do, they return a full path: a typed one is made full against the working folder.
using System;
using System.IO;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        /// <summary>Set by the host: takes the dialog's title and returns the chosen path, or null.</summary>
        public static Func<string, string> Prompt { get; set; } = title => null;

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            var path = Prompt(title);
            return string.IsNullOrEmpty(path) ? new string[0] : new[] { Path.GetFullPath(path) };
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            var path = Prompt(title);
            return string.IsNullOrEmpty(path) ? "" : Path.GetFullPath(path);
        }
    }
}
