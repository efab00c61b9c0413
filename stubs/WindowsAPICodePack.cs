// Stand-in for the Windows API Code Pack's common file dialog, which can't be had here. It hands
// on to WPF's own open-folder and open-file dialogs.
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok = 1,
        Cancel = 2,
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }
        public string Title { get; set; }
        public string FileName { get; private set; }

        /// <summary>
        /// Modal; the dialog's owner is the active window.
        /// </summary>
        public CommonFileDialogResult ShowDialog()
        {
            CommonItemDialog dialog = IsFolderPicker ? new OpenFolderDialog { Title = Title } : new OpenFileDialog { Title = Title };
            if (dialog.ShowDialog() != true)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileName = dialog is OpenFolderDialog folderDialog ? folderDialog.FolderName : ((OpenFileDialog)dialog).FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}
