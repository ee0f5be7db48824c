/*
 * A dot control whose Size property sets its own margin and raises PropertyChanged, so bindings on
 * Size refresh.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.UI.Controls.Digits
{
	/// <summary>
	/// Interaction logic for Dot.xaml
	/// </summary>
	public partial class Dot : UserControl, INotifyPropertyChanged
	{
		private const double DEFAULT_SIZE = 10.0;

		double _size;

		public Dot()
		{
			InitializeComponent();

			Size = DEFAULT_SIZE;
		}

		public double Size
		{
			get { return _size; }
			set
			{
				// The field starts at zero, so the constructor's 10 passes this check and gives a
				// margin of 5 on every side.
				if (_size != value)
				{
					_size = value;
					this.Margin = new System.Windows.Thickness(_size / 2);
					OnPropertyChanged(nameof(Size));
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
