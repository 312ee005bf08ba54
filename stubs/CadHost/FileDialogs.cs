// Stand-in for the CAD host's file dialogs (Autodesk.AutoCAD.Windows.SaveFileDialog,
// OpenFileDialog): the dialog
// is shown on the console and answered, like a task dialog, by the next line of input, the file
// name; an empty line or the end of input cancels it.
using System;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    public class SaveFileDialog
    {
        [Flags]
        public enum SaveFileDialogFlags
        {
            None = 0,
            AllowAnyExtension = 4
        }

        private readonly string _title;
        private readonly string _defaultName;
        private readonly string _extension;

        public SaveFileDialog(string title, string defaultName, string extension, string dialogName, SaveFileDialogFlags flags)
        {
            _title = title;
            _defaultName = defaultName;
            _extension = extension;
        }

        public string Filename { get; private set; } = "";

        public DialogResult ShowDialog()
        {
            Console.WriteLine("[" + _title + "] " + _defaultName + " (*." + _extension + ")");
            Filename = CadHost.Host.ReadAnswer();
            return Filename.Length == 0 ? DialogResult.Cancel : DialogResult.OK;
        }
    }

    public class OpenFileDialog
    {
        [Flags]
        public enum OpenFileDialogFlags
        {
            None = 0,
            SearchPath = 0x10
        }

        private readonly string _title;
        private readonly string _extension;

        public OpenFileDialog(string title, string defaultName, string extension, string dialogName, OpenFileDialogFlags flags)
        {
            _title = title;
            _extension = extension;
        }

        public string Filename { get; private set; } = "";

        public DialogResult ShowDialog()
        {
            Console.WriteLine("[" + _title + "] (*." + _extension + ")");
            Filename = CadHost.Host.ReadAnswer();
            return Filename.Length == 0 ? DialogResult.Cancel : DialogResult.OK;
        }
    }
}
