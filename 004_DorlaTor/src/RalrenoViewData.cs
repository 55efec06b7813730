/*
 * Backs a settings view with a list of photo folders and a selected print quality, loading both
 * from an IRalrenoData store and writing changes back to it. GetDataAsync must run first, because
 * it stores the IRalrenoData that the folder command and the quality change handler use.
 * FolderCommand takes a string argument: "add" prompts for a folder, and "del" removes the
 * selected one. Changing SelectedFolder re-queries whether "del" can run. The command changes the
 * list only after the store's call returns true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using BeltaLix.Enums;
using BeltaLix.Ralreno;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Linq;

namespace DorlaTor {
    public partial class RalrenoViewData : ObservableObject {

        public ObservableCollection<string> FolderList { get; set; } = new ObservableCollection<string>();
        string _selectedFolder;
        IndexIdPrint _selectedIndexIdPrint;
        IRalrenoData RalrenoData;

        public RalrenoViewData()
        {
            // CanFolder disables "del" while no folder is selected and allows any other argument,
            // including "add".
            FolderCommand = new RelayCommand<object>(OnFolder, CanFolder);
        }

        public IRelayCommand FolderCommand { get; set; }

        bool CanFolder(object arg)
        {
            var param =(string) arg;

            switch (param) {
                case "add":
                    break;

                case "del":
                    if (SelectedFolder == null) {
                        return false;
                    }
                    break;

            }
            return true;
        }
       async void OnFolder(object obj)
        {
            var param =(string) obj;
            switch(param) {
                case "add":
                    FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                    folderBrowserDialog.Description = "Select the RalrenoPhotoServer3 folder which should local or shared on a network location";
                    if(folderBrowserDialog.ShowDialog() == DialogResult.OK) {
                        // If the store rejects the path, the list is left unchanged.
                        var added = await RalrenoData.AddRalrenoFolderAsync(folderBrowserDialog.SelectedPath);
                        if (!added)
                            return;
                        FolderList.Add(folderBrowserDialog.SelectedPath);
                    }
                    break;

                case "del":
                    if(SelectedFolder != null) {
                        bool result = await RalrenoData.RemoveRalrenoFolderAsync(SelectedFolder);
                        if(result) {
                            // Removes the entry equal to the selected path; if none matches,
                            // nothing is removed.
                            var s=FolderList.FirstOrDefault(p => p==SelectedFolder);
                            if (s!=null) {
                                FolderList.Remove(s);
                            }
                        }
                    }
                    break;
            }
        }


        public IList<SLDPrintQuality> SLDPrintQualities
        {
            get
            {
                // A new list is built on every read, always in the order Low, Medium, High.
                var qualities = new List<SLDPrintQuality>();
                qualities.Add(SLDPrintQuality.Low);
                qualities.Add(SLDPrintQuality.Medium);
                qualities.Add(SLDPrintQuality.High);
                return qualities;
            }
        }

        bool IsLocalFolder
        {
            get
            {
                // True when the fixed default folder exists on this machine; used only to seed an
                // empty folder list.
                return Directory.Exists(RalrenoPhotoFolder);
            }

        }

        /// <summary>
        /// Must run before any command or quality change, since those use RalrenoData set here.
        /// </summary>
        public async Task GetDataAsync(IRalrenoData ralrenoData)
        {
            
            RalrenoData=ralrenoData;
            // _selectedIndexIdPrint is set through the field and raises no notification.
            // SelectedSLDPrintQuality goes through the generated property, so a value that differs
            // from the current one writes the quality back to the store.
            var result = await RalrenoData.GetAllRalrenoSettingsAsync();
            _selectedIndexIdPrint = result.IndexIdPrint;
            SelectedSLDPrintQuality = result.Quality;

            // FolderList is not cleared first, so each call appends the stored folders again. With
            // no stored folders, the default folder is added only if it exists locally and the
            // store accepts it.
            if(result.Folders.Any()) {
                foreach(var item in result.Folders) {
                    FolderList.Add(item);
                }
            }
            else {
                if (IsLocalFolder) {
                    var added= await RalrenoData.AddRalrenoFolderAsync(RalrenoPhotoFolder);
                    if (added)
                        FolderList.Add(RalrenoPhotoFolder);
                }
            }
        }

        private const string RalrenoPhotoFolder = @"c:\dakisphotoserver3";

        public string SelectedFolder
        {
            get { return _selectedFolder; }
            set
            {
                // Skipping an equal value avoids a needless notification and command re-query.
                if (value==_selectedFolder)
                    return;
                
                _selectedFolder= value;
                OnPropertyChanged(nameof(SelectedFolder));
                // Re-evaluates CanFolder so "del" follows the selection.
                FolderCommand.NotifyCanExecuteChanged();
            }
        }

        [ObservableProperty]
        SLDPrintQuality _selectedSLDPrintQuality;

        partial void OnSelectedSLDPrintQualityChanged(SLDPrintQuality value)
        {
            // The returned task is not awaited, so the write runs in the background. RalrenoData
            // must already be set by GetDataAsync.
            RalrenoData.AddRalrenoSettingsAsync(value);
        }

    }
}
