/*
 * WPF window that lists memory blocks and shows the selected block's bytes as a hex grid, coloring
 * each byte by its state. Clicking a block moves the Changed subscription from the old block's
 * data to the new one, then rebuilds the grid. Changed events later update only the affected byte
 * cells through the dispatcher. Radio buttons set the bytes per row and per cell from their Tag,
 * and each choice rebuilds the grid. With no list given, three sample blocks with handles 1 to 3
 * are shown.
 */
using DalbeDex.Modules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;
using static DalbeDex.Modules.MemoryModule;

namespace DalbeDex.UI
{
    /// <summary>
    /// Interaction logic for MemoryMonitorWindow.xaml
    /// </summary>
    public partial class MemoryMonitorWindow : Window
    {
        /// <summary>
        /// Bytes per grid cell. With _width it gives the cells per row as _width / _join, e.g. 16 /
        /// 2 = 8.
        /// </summary>
        private int _join;

        /// <summary>
        /// Bytes per grid row. Each row's address label shows a multiple of this value.
        /// </summary>
        private int _width;

        private Model _model;

        /// <summary>
        /// Element i is the TextBlock for byte i of the selected block, because ShowData adds them
        /// in address order. This holds when _width is a multiple of _join, and BlockData_Changed
        /// indexes by it.
        /// </summary>
        private List<TextBlock> _texts;

        /// <summary>
        /// Raises PropertyChanged so that XAML bindings refresh when a setter changes a value.
        /// </summary>
        public class ModelBase : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string name)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Wraps a MemoryBlock for the block list. Background switches between two brushes as the
        /// selection changes.
        /// </summary>
        public class Block : ModelBase
        {
            private SolidColorBrush _background;

            private MemoryBlock _data;

            public Block(MemoryBlock data)
            {
                _data = data;
                _background = BACKGROUND;
            }

            public MemoryBlock Data => _data;

            public SolidColorBrush Background
            {
                get => _background;
                set
                {
                    _background = value;
                    OnPropertyChanged(nameof(Background));
                }
            }

            public string DisplayName
            {
                // Falls back to the hex handle when the name is null or empty.
                get
                {
                    if (!string.IsNullOrEmpty(Name))
                    {
                        return Name;
                    }

                    return Handle;
                }
            }

            public string Name => _data.Name;

            /// <summary>
            /// X8 pads to eight uppercase hex digits, so a handle of 3 shows as 0x00000003.
            /// </summary>
            public string Handle => "0x" + _data.Handle.ToString("X8");

            public string Number => "0x" + _data.Number.ToString("X8");

            public string Length => "0x" + _data.Length.ToString("X8");

            public string Offset => "0x" + _data.Offset.ToString("X8");
        }

        public class Model : ModelBase
        {
            private ObservableCollection<Block> _blocks;

            private Block _block;

            public ObservableCollection<Block> Blocks
            {
                get => _blocks;
                set
                {
                    _blocks = value;
                    OnPropertyChanged("Blocks");
                }
            }

            public Block Block
            {
                get => _block;
                // Resets the old selection to BACKGROUND before highlighting the new one, so only
                // the current block shows BACKGROUND_SELECTED. Setting null just clears the
                // highlight.
                set
                {
                    if (_block != null)
                    {
                        _block.Background = BACKGROUND;
                    }
                    _block = value;
                    if (_block != null)
                    {
                        _block.Background = BACKGROUND_SELECTED;
                    }
                    OnPropertyChanged("Block");
                }
            }
        }

        private static readonly SolidColorBrush BACKGROUND = new SolidColorBrush(Colors.AliceBlue);
        private static readonly SolidColorBrush BACKGROUND_SELECTED = new SolidColorBrush(Colors.Blue);
        private static readonly SolidColorBrush ADDRESS = new SolidColorBrush(Colors.Blue);
        /// <summary>
        /// Inside this class, VALID and MODIFIED name these brushes and hide the MemoryModule
        /// constants of the same names brought in by using static. That is why GetStateColor writes
        /// MemoryModule.VALID.
        /// </summary>
        private static readonly SolidColorBrush VALID = new SolidColorBrush(Colors.Green);
        private static readonly SolidColorBrush INVALID = new SolidColorBrush(Colors.Yellow);
        private static readonly SolidColorBrush MODIFIED = new SolidColorBrush(Colors.Red);

        public MemoryMonitorWindow(List<MemoryBlock> blocks)
        {
            InitializeComponent();
            _texts = new List<TextBlock>();
            if(blocks == null)
            {
                blocks = new List<MemoryBlock>
                {
                    new MemoryBlock(35, null, null)
                    {
                        Handle = 0x01
                    },
                    new MemoryBlock(36, null, null)
                    {
                        Handle = 0x02
                    },
                    new MemoryBlock(135, null, null)
                    {
                        Handle = 0x03
                    }
                };
            }
            _join = 2;
            _width = 16;
            _model = new Model();
            _model.Blocks = new ObservableCollection<Block>();
            foreach (MemoryBlock b in blocks)
            {
                _model.Blocks.Add(new Block(b));
            }
            // The XAML bindings read Blocks and Block from this model.
            DataContext = _model;
        }

        public MemoryMonitorWindow() : this(null)
        {
        }

        private void ShowData()
        {
            // Returns without drawing if the grid element does not exist yet.
            if (dataViewer == null)
            {
                return;
            }
            // The grid is emptied before checking the selection, so clearing the selection leaves
            // an empty viewer.
            _texts.Clear();
            dataViewer.Children.Clear();
            dataViewer.RowDefinitions.Clear();
            dataViewer.ColumnDefinitions.Clear();
            if(_model.Block == null)
            {
                return;
            }
            MemoryBlock block = _model.Block.Data;
            // Ceiling division: 35 bytes at width 16 gives 2 full rows plus 1 partial, so 3 rows.
            int rowCount = block.Data.Length / _width + (block.Data.Length % _width > 0 ? 1 : 0);
            int columnCount = _width / _join;
            for (int i = 0; i < rowCount; i++)
            {
                dataViewer.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Auto)
                });
            }
            for (int i = 0; i < columnCount; i++)
            {
                dataViewer.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Auto)
                });
            }
            for (int x = 0; x < rowCount; x++)
            {
                for (int y = 0; y < columnCount; y++)
                {
                    // p is the cell's first byte offset. For example, row 1, column 3 at width 16
                    // and join 2 starts at 16 + 6 = 22.
                    int p = x * _width + y * _join;
                    int l = _join;
                    // The last cells are cut to the bytes that remain. With 35 bytes, row 2 gets p
                    // = 32 with l = 2 and p = 34 with l = 1, while p = 36 gives l = -2 and is
                    // skipped below.
                    if (p + _join > block.Data.Length)
                    {
                        l = block.Data.Length - p;
                    }
                    if (l > 0)
                    {
                        byte[] data = new byte[l];
                        Array.Copy(block.Data, p, data, 0, l);
                        StackPanel sp = new StackPanel
                        {
                            Orientation = Orientation.Horizontal,
                            Margin = new Thickness(5, 2, 5, 2)
                        };
                        // Only the first cell of a row carries the address label, showing that
                        // row's starting offset.
                        if (y == 0)
                        {
                            TextBlock address = new TextBlock
                            {
                                FontSize = 16,
                                FontWeight = FontWeights.Bold,
                                Text = "0x" + p.ToString("X8") + ":",
                                Margin = new Thickness(0, 0, 10, 0),
                                Foreground = ADDRESS
                            };
                            sp.Children.Add(address);
                        }
                        for (int i = 0; i < l; i++)
                        {
                            TextBlock text = new TextBlock
                            {
                                Text = data[i].ToString("X2"),
                                FontSize = 16,
                                FontWeight = FontWeights.Bold,
                                Foreground = GetStateColor(block.GetState(_texts.Count, 1))
                            };
                            _texts.Add(text);
                            sp.Children.Add(text);
                        }
                        Grid.SetRow(sp, x);
                        Grid.SetColumn(sp, y);
                        dataViewer.Children.Add(sp);
                    }
                }
            }
        }

        private SolidColorBrush GetStateColor(int state)
        {
            // Any state other than VALID or MODIFIED is shown with the INVALID brush.
            switch(state)
            {
                case MemoryModule.VALID:
                    return VALID;
                case MemoryModule.MODIFIED:
                    return MODIFIED;
                default:
                    return INVALID;
            }
        }

        private void rbtnJoin_Checked(object sender, RoutedEventArgs e)
        {
            // The Tag must hold an integer string, or int.Parse throws.
            _join = int.Parse((sender as RadioButton).Tag.ToString());
            ShowData();
        }

        private void rbtnWidth_Checked(object sender, RoutedEventArgs e)
        {
            _width = int.Parse((sender as RadioButton).Tag.ToString());
            ShowData();
        }

        private void Block_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Unsubscribing first stops the previously selected block's changes from writing into
            // cells that now belong to another block.
            if (_model.Block != null)
            {
                _model.Block.Data.Changed -= BlockData_Changed;
            }
            // The clicked element's Tag must hold the Block it represents.
            _model.Block = (Block)((FrameworkElement)sender).Tag;
            if (_model.Block != null)
            {
                _model.Block.Data.Changed += BlockData_Changed;
            }
            ShowData();
        }

        private void BlockData_Changed(object sender, MemoryBlockChanged e)
        {
            // Invoke runs the update on the window's UI thread, where the TextBlocks may be
            // changed, and waits until it finishes.
            Dispatcher.Invoke(() =>
            {
                // Offset and Length index _texts directly. For example, Offset 4 and Length 2
                // refresh cells 4 and 5 with the current byte and its state color.
                for (int i = e.Offset; i < e.Offset + e.Length; i++)
                {
                    _texts[i].Text = _model.Block.Data.Data[i].ToString("X2");
                    _texts[i].Foreground = GetStateColor(_model.Block.Data.GetState(i, 1));
                }
            });
        }
    }
}
