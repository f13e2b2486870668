// Stand-in for the system file dialogs (SFB.StandaloneFileBrowser): the dialog's title goes to the
// host, which answers with the next typed line; an empty line or the end of input cancels.
using System;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        /// <summary>Set by the host: takes the dialog's title and returns the chosen path, or null.</summary>
        public static Func<string, string> Prompt { get; set; } = title => null;

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            var path = Prompt(title);
            return string.IsNullOrEmpty(path) ? new string[0] : new[] { path };
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
            => Prompt(title) ?? "";
    }
}
