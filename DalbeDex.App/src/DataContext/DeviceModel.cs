/*
 * Wraps a device DTO for the WPF UI. The constructor registers connect, browser and uninstall
 * commands. FromDtoInternal copies the description and manufacturer ID and rebuilds the photo and
 * file-type collections. Connect and uninstall are handed to the owning AppModel.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using FontAwesome.WPF;
using DalbeDex.App.DataContext.Common;
using DalbeDex.Core.Services;
using DalbeDex.Core.Services.Entities;
using DalbeDex.Resources.LocalizableApp;

namespace DalbeDex.App.DataContext
{
	public class DeviceModel : DeviceBaseModel
	{
		private readonly AppModel _parent;

		private string _description;
		private string _manufacturerID;
		private ObservableCollection<ImageModel> _photos;
		private ObservableCollection<FileTypeModel> _fileTypes;

		public DeviceModel(AppModel parent, string id)
			: base(id)
		{
			_parent = parent;

			// Connect and browser commands sit on the left and uninstall on the right;
			// DisplayNameConst selects each label's localizable text.
			Commands.Add(args => Connect(), FontAwesomeIcon.Play, "Connect to device", HorizontalAlignment.Left).DisplayNameConst = Consts.CONST_NAME_Entities_cmd_connect_device;
			Commands.Add(args => Link(), FontAwesomeIcon.Link, "Open in browser", HorizontalAlignment.Left).DisplayNameConst = Consts.CONST_NAME_Entities_cmd_open_in_browser;
			Commands.Add(args => Remove(), FontAwesomeIcon.Trash, "Uninstall device", HorizontalAlignment.Right).DisplayNameConst = Consts.CONST_NAME_Entities_cmd_uninstall_device;
		}

		protected override void FromDtoInternal(Device dto)
		{
			// Kept without change notification because only Link reads it, to build the device
			// URL.
			_manufacturerID = dto.ManufacturerID;
			Description = dto.Description;

			// A null photo list yields a null collection, not an empty one; otherwise photos go
			// newest first by Ts, each loaded from the path IOFiles gives for its ID.
			Photos = dto.Photos == null
				? null
				: new ObservableCollection<ImageModel>(dto.Photos.OrderByDescending(p => p.Ts).Select(p =>
				{
					var imgm = new ImageModel();
					imgm.ByUri(IOFiles.GetPhoto(p.ID));
					return imgm;
				}).ToList());

			// Files with a null or empty type are left out. Each distinct type lists its files
			// sorted by name, and types are sorted by name too: a(pdf), b(zip), c(pdf), d(none)
			// give pdf[a, c], zip[b].
			FileTypes = dto.Files == null ? null : new ObservableCollection<FileTypeModel>(
						dto.Files.Select((f) => f.Type).Distinct().Where(f => !string.IsNullOrEmpty(f)).Select(
							ft => new FileTypeModel
							{
								Name = ft,
								Files = new ObservableCollection<FileModel>(dto.Files.Where(f => f.Type == ft).Select(
									f => new FileModel
									{
										Name = f.Name,
										StoreName = IOFiles.GetDeviceFile(f.GetStoreName())
									}).OrderBy(f => f.Name).ToList())
							}).OrderBy(f => f.Name).ToList());
		}

		private void Connect()
		{
			_parent.Connect(this);
		}

		private void Link()
		{
			var url = DataManager.Remote.GetUrl("manufacturers", _manufacturerID, ID);
			Process.Start(url);
		}

		private void Remove()
		{
			// Without an owning AppModel the command does nothing.
			if (_parent == null)
				return;
			_parent.RemoveDevice(this);
		}

		#region Properties
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				if (_description == value)
					return;
				_description = value;
				OnPropertyChanged("Description");
			}
		}
		public ObservableCollection<ImageModel> Photos
		{
			get
			{
				return _photos;
			}
			set
			{
				// Compares references, and FromDtoInternal always builds new collections, so every
				// reload notifies bindings.
				if (_photos == value)
					return;
				_photos = value;
				OnPropertyChanged("Photos");
			}
		}
		public ObservableCollection<FileTypeModel> FileTypes
		{
			get
			{
				return _fileTypes;
			}
			set
			{
				if (_fileTypes == value)
					return;
				_fileTypes = value;
				OnPropertyChanged("FileTypes");
			}
		}
		public AppModel Parent
		{
			get
			{
				return _parent;
			}
		}
		#endregion
	}
}
