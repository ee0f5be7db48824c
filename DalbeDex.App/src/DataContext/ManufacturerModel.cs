/*
 * Builds manufacturer view models. ManufacturerModel turns a manufacturer DTO into a description,
 * contacts, a name-sorted device list and newest-first blog posts, and offers an open-in-browser
 * command. Each ManufacturerDeviceModel resolves its logo and icon from stored files, falling back
 * to a bundled image. Its Validate checks the local store and shows either an install command with
 * a black brush or no commands with a green brush. Installing runs from the device's command to
 * ManufacturerModel.AddDevice and on to AppModel.AddDevice.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using FontAwesome.WPF;
using DalbeDex.App.DataContext.Common;
using DalbeDex.Core.Services;
using DalbeDex.Core.Services.Entities;
using DalbeDex.Resources.LocalizableApp;

namespace DalbeDex.App.DataContext
{
	public class ManufacturerModel : ManufacturerBaseModel
	{
		private string _description;
		private ObservableCollection<ContactModel> _contacts;
		private ObservableCollection<ManufacturerDeviceModel> _devices;
		private ObservableCollection<BlogModel> _blogs;

		private readonly AppModel _appModel;

		public ManufacturerModel(AppModel appModel, string id)
			: base(id)
		{
			_appModel = appModel;
			
			Commands.Add(args => Link(), FontAwesomeIcon.Link, "Open in browser", HorizontalAlignment.Left).DisplayNameConst = Consts.CONST_NAME_Entities_cmd_open_in_browser;
		}

		public void AddDevice(ManufacturerDeviceModel device)
		{
			// Does nothing when this model was created without an AppModel.
			_appModel?.AddDevice(device);
		}

		private void Link()
		{
			var url = DataManager.Remote.GetUrl("manufacturers", ID);
			Process.Start(url);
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
		public ObservableCollection<ContactModel> Contacts
		{
			get
			{
				return _contacts;
			}
			set
			{
				if (_contacts == value)
					return;
				_contacts = value;
				OnPropertyChanged("Contacts");
			}
		}
		public ObservableCollection<ManufacturerDeviceModel> Devices
		{
			get
			{
				return _devices;
			}
			set
			{
				if (_devices == value)
					return;
				_devices = value;
				OnPropertyChanged("Devices");
			}
		}
		public ObservableCollection<BlogModel> Blogs
		{
			get
			{
				return _blogs;
			}
			set
			{
				if (_blogs == value)
					return;
				_blogs = value;
				OnPropertyChanged("Blogs");
			}
		}
		#endregion

		protected override void FromDtoInternal(Manufacturer dto)
		{
			Description = dto.Description;
			// Contacts are copied value and type only, in DTO order.
			Contacts = dto.Contacts == null ? null : new ObservableCollection<ContactModel>(dto.Contacts.Select(c => new ContactModel { Value = c.Value, Type = c.Type }).ToList());
			// Each device gets this model as parent so its install command can reach AddDevice.
			Devices = dto.Devices == null ? null : new ObservableCollection<ManufacturerDeviceModel>(dto.Devices.Select(d => new ManufacturerDeviceModel(this, d)).OrderBy(d => d.Name).ToList());
			Blogs = dto.Blogs == null
				? null
				: new ObservableCollection<BlogModel>(
					dto.Blogs.OrderByDescending(b => b.Ts).Select(b =>
					{
						// Ts is read as milliseconds: times 10000 gives 100-ns ticks, and the
						// added constant is the tick count at 1970-01-01 UTC, so Ts = 0 yields
						// that instant before conversion to local time.
						var m = b.Ts*10000L + 621355968000000000L;
						var d1 = new DateTime(m);
						var utcTime = DateTime.SpecifyKind(d1, DateTimeKind.Utc);
						var d = utcTime.ToLocalTime();
						// The timestamp is kept only as local-time display text in year.month.day
						// hour:minute form.
						var res = new BlogModel
						{
							Title = b.Title,
							Message = b.Message,
							Ts = d.ToString("yyyy.MM.dd HH:mm")
						};
						// The image is set only when an ID is given and IOFiles finds an existing
						// path; otherwise res.Image stays as created.
						if (!string.IsNullOrEmpty(b.ImageID))
						{
							var exs = IOFiles.GetExistsPath(b.ImageID);
							if (!string.IsNullOrEmpty(exs))
								res.Image.ByUri(exs);
						}
						return res;
					}).ToList());
		}
	}

	public class ManufacturerDeviceModel : ObjectModel
	{
		private const string DEFAULT_IMAGE = "device.png";
		private readonly ManufacturerModel _parent;

		private SolidColorBrush _brush;

		public ManufacturerDeviceModel(ManufacturerModel parent, Device dto)
			: base(dto.ID)
		{
			_parent = parent;
			_brush = Brushes.Black;

			Name = dto.Name;
			// An empty path means no stored logo, so the bundled default image is used.
			var image = parent.IOFiles.GetExistsPath(dto.LogoID);
			if (string.IsNullOrEmpty(image))
				Image.ByResource(DEFAULT_IMAGE);
			else
				Image.ByUri(image);

			// The icon falls back first to the logo file, then to the bundled default, so a device
			// with only a logo shows it in both places.
			var icon = parent.IOFiles.GetExistsPath(dto.IconID);
			if (string.IsNullOrEmpty(icon))
				if (string.IsNullOrEmpty(image))
					Icon.ByResource(DEFAULT_IMAGE);
				else
					Icon.ByUri(image);
			else
				Icon.ByUri(icon);

			Validate();
		}

		public void Validate()
		{
			var m = DataManager.Local.GetDevice(ID);
			if (m == null)
			{
				// The Count check stops repeated Validate calls from adding a second install
				// command.
				if (Commands.Count == 0)
					Commands.Add(args => Add(), FontAwesomeIcon.Download, "Install device", HorizontalAlignment.Left).DisplayNameConst = Consts.CONST_NAME_Entities_cmd_install_device;
				Brush = Brushes.Black;
			}
			else
			{
				// A device found in the local store counts as installed, so its install command is
				// removed and the entry turns green.
				Commands.Clear();
				Brush = Brushes.Green;
			}
		}

		private void Add()
		{
			_parent?.AddDevice(this);
		}

		public override ObjectModel CreateFull(AppModel parent)
		{
			return null;
		}

		#region Properties

		public SolidColorBrush Brush
		{
			get
			{
				return _brush;
			}
			set
			{
				// There is no equality check, so every assignment, even Validate setting the same
				// colour again, raises PropertyChanged.
				_brush = value;
				OnPropertyChanged("Brush");
			}
		}
		#endregion
	}
}
