// Stand-in for the SimpleFileBrowser asset: no dialog is drawn; a dialog picks what the host or a test gave it beforehand,
// or is cancelled when nothing was given.
using System.Collections;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode { Folders }

        /// <summary>Stand-in only: the paths the next dialog picks; null cancels it. Each dialog uses it up.</summary>
        public static string[] NextPick { get; set; }
        public static bool Success { get; private set; }
        public static string[] Result { get; private set; }

        /// <summary>Opens the dialog for a frame, then closes it with the given pick (Success) or cancelled.</summary>
        public static IEnumerator WaitForLoadDialog(PickMode pickMode, bool allowMultiSelection = false, string initialPath = null,
            string initialFilename = null, string title = "Load", string loadButtonText = "Select")
        {
            Success = false;
            Result = null;
            yield return null;
            Result = NextPick;
            Success = Result != null && Result.Length > 0;
            NextPick = null;
        }
    }
}
