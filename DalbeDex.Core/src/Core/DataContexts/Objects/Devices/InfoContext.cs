/*
 * Presents one downloadable info file of a device and lets the user open it. On each translation,
 * the locale's file is chosen over the default one, and its local cache path, URL, display name
 * and the Exists and HasLink flags are worked out from it. OpenCommand asks for confirmation,
 * downloads the file into the device's Infos folder when it is not cached, records an open
 * statistic and hands the path to Process.Start.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using DalbeDex.App;
using DalbeDex.Core.DataContexts.Commands;
using DalbeDex.Core.Services;
using DalbeDex.Core.Services.Dtos.Objects.Devices;
using DalbeDex.Core.Utils;
using DalbeDex.Resources;
using DalbeDex.Services;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.DataContexts.Objects.Devices
{
    public class InfoContext : ObjectContextBase<InfoDto, InfoLocaleDto>
    {
        private readonly DeviceContext _device;
        private readonly CommandContext _openCommand;

        private string _extension;
        private bool _exists;
        private bool _hasLink;
        private bool _loading;
        private string _fileName;
        private string _fileUrl;
        private string _displayName;

        public InfoContext(DeviceContext device)
        {
            _device = device;
            // The command wraps the async Open method.
            _openCommand = new CommandContext(Open);
        }

        protected override void Translate(InfoDto dto, InfoLocaleDto dtoLocale, LocaleContext locale)
        {
            base.Translate(dto, dtoLocale, locale);

            // The localized file wins over the default one, and Extension is always taken from the
            // same DTO as the file so the two match.
            FileDto file = null;
            if (dtoLocale?.File != null)
            {
                Extension = dtoLocale.Extension;
                file = dtoLocale.File;
            }
            else if (dto?.File != null)
            {
                Extension = dto.Extension;
                file = dto.File;
            }

            // With no file at all, path, URL and Extension are cleared so state from an earlier
            // translation does not linger.
            if (file != null)
            {
                _fileName = GetFileName(file, Extension);
                _fileUrl = file.Url;
            }
            else
            {
                _fileName = null;
                _fileUrl = null;
                Extension = null;
            }

            // Name plus extension, e.g. "Manual" and ".pdf" give "Manual.pdf"; with no extension
            // it stays "Manual".
            var displayName = Name;
            if (!Extension.IsNullOrEmpty())
            {
                displayName += Extension;
            }
            DisplayName = displayName;

            // Exists reflects whether the file is already cached on disk; File.Exists returns
            // false for a null path, so a missing file gives false.
            Exists = File.Exists(_fileName);
            HasLink = !_fileUrl.IsNullOrEmpty();
        }

        /// <summary>
        /// The cached file is named by the DTO's ID plus the extension, e.g. ID 42 and ".pdf" give
        /// "42.pdf" inside the device's Infos folder.
        /// </summary>
        private string GetFileName(FileDto dto, string extension) =>
            _device.Folder.Infos.GetPath(dto.ID + extension);

        private async Task Open()
        {
            // The user must confirm first; declining stops before any download or statistic.
            if (!UITools.Question(string.Format(LocalizableApp.Consts.Entities_confirm_open_file, Name)))
            {
                return;
            }

            if (!File.Exists(_fileName))
            {
                // Loading is raised only while the file is fetched from its URL into the cache
                // path.
                Loading = true;
                await ServerConnection.Instance.GetFileFromApiUrl(_fileName, _fileUrl);
                Loading = false;

                // After a download the file is cached, so Exists is set without checking the disk
                // again.
                Exists = true;
                DataManager.Stat.FileOpen(ID, _device.ID);
                Process.Start(_fileName);
            }
            else
            {
                // A cached file is opened straight away, still counting the open for this info and
                // device.
                DataManager.Stat.FileOpen(ID, _device.ID);
                Process.Start(_fileName);
            }
        }

        public string Extension
        {
            get => _extension;
            private set => SetProperty(ref _extension, value);
        }
        public bool Exists
        {
            get => _exists;
            private set => SetPropertyChanged(ref _exists, value);
        }
        public bool HasLink
        {
            get => _hasLink;
            private set => SetPropertyChanged(ref _hasLink, value);
        }
        public bool Loading
        {
            get => _loading;
            set => SetProperty(ref _loading, value);
        }
        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }
        public CommandContext OpenCommand => _openCommand;
    }
}
