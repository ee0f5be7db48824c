/*
 * Shows a DataTable in a WPF DataGrid and lets callers, mostly with Lua tables, define columns and
 * fill, clear, save and load rows. The grid's ItemsSource is the table's DefaultView, so each
 * method only edits the private DataTable and the view shows the change. SetColumns should run
 * before rows are added, because AddItem copies only the keys that match existing column names.
 * Every table access is wrapped in SPUIHelper.Invoke. The styling dependency properties have no
 * default metadata, so unset brushes read as null and LinesWidth reads as 0.
 */
namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Tables
{
    using FS.Objects;
    using Luas;
    using Properties;
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using Utils;
    using DalbeDex.Utils;

    /// <summary>
    /// Интерактивный список
    /// </summary>
    public class SPDataGrid : DataGrid
    {
        public static readonly DependencyProperty LinesWidthProperty = DependencyProperty.RegisterAttached(nameof(LinesWidth), typeof(double), typeof(SPDataGrid));
        public static readonly DependencyProperty LinesColorProperty = DependencyProperty.RegisterAttached(nameof(LinesColor), typeof(Brush), typeof(SPDataGrid));

        public static readonly DependencyProperty HeaderBackgroundColorProperty = DependencyProperty.RegisterAttached(nameof(HeaderBackgroundColor), typeof(Brush), typeof(SPDataGrid));
        public static readonly DependencyProperty HeaderForegroundColorProperty = DependencyProperty.RegisterAttached(nameof(HeaderForegroundColor), typeof(Brush), typeof(SPDataGrid));
        public static readonly DependencyProperty HeaderPaddingProperty = DependencyProperty.RegisterAttached(nameof(HeaderPadding), typeof(Thickness), typeof(SPDataGrid));

        public static readonly DependencyProperty CellBackgroundColorProperty = DependencyProperty.RegisterAttached(nameof(CellBackgroundColor), typeof(Brush), typeof(SPDataGrid));
        public static readonly DependencyProperty CellForegroundColorProperty = DependencyProperty.RegisterAttached(nameof(CellForegroundColor), typeof(Brush), typeof(SPDataGrid));
        public static readonly DependencyProperty CellPaddingProperty = DependencyProperty.RegisterAttached(nameof(CellPadding), typeof(Thickness), typeof(SPDataGrid));



        /// <summary>
        /// Указывает ширину линии границы DataGrid
        /// </summary>
        public double LinesWidth
        {
            get { return (double)GetValue(LinesWidthProperty); }
            set { SetValue(LinesWidthProperty, value); }
        }

        /// <summary>
        /// Указывает цвет границы DataGrid
        /// </summary>
        public Brush LinesColor
        {
            get { return (Brush)GetValue(LinesColorProperty); }
            set { SetValue(LinesColorProperty, value); }
        }

        public Brush HeaderBackgroundColor
        {
            get { return (Brush)GetValue(HeaderBackgroundColorProperty); }
            set { SetValue(HeaderBackgroundColorProperty, value); }
        }

        public Brush HeaderForegroundColor
        {
            get { return (Brush)GetValue(HeaderForegroundColorProperty); }
            set { SetValue(HeaderForegroundColorProperty, value); }
        }

        public Thickness HeaderPadding
        {
            // Falls back to a zero Thickness when the stored value is not a Thickness. CellPadding
            // below does the same.
            get { return (GetValue(HeaderPaddingProperty) is Thickness) ? (Thickness)GetValue(HeaderPaddingProperty) : new Thickness(); }
            set { SetValue(HeaderPaddingProperty, value); }
        }

        public Brush CellBackgroundColor
        {
            get { return (Brush)GetValue(CellBackgroundColorProperty); }
            set { SetValue(CellBackgroundColorProperty, value); }
        }

        public Brush CellForegroundColor
        {
            get { return (Brush)GetValue(CellForegroundColorProperty); }
            set { SetValue(CellForegroundColorProperty, value); }
        }

        public Thickness CellPadding
        {
            get { return (GetValue(CellPaddingProperty) is Thickness) ? (Thickness)GetValue(CellPaddingProperty) : new Thickness(); }
            set { SetValue(CellPaddingProperty, value); }
        }

        /// <summary>
        /// Holds all rows and data columns. It is created once and never replaced, so the
        /// DefaultView bound in the constructor stays valid for the grid's whole life.
        /// </summary>
        private readonly DataTable _table;

        public SPDataGrid()
        {
            _table = new DataTable("FennelinLogs");
            // Binding to the view rather than the table lets added and cleared rows show up
            // without resetting ItemsSource.
            ItemsSource = _table.DefaultView;
        }

        /// <summary>
        /// Сохраняет таблицу
        /// </summary>
        /// <param name="file">Файл для сохранения</param>
        public void Save(SP_FS_TEXT_FILE file)
        {
            SPUIHelper.Invoke(() =>
            {
                // Writes the current rows, tail column included, as XML through the writer the
                // file supplies.
                _table.WriteXml(file.GetWriter());
            });
        }

        /// <summary>
        /// Загружает таблицу
        /// </summary>
        /// <param name="file">Файл для загрузки</param>
        public void Load(SP_FS_TEXT_FILE file)
        {
            SPUIHelper.Invoke(() =>
            {
                // Clear drops the existing rows but keeps the columns, so loaded rows replace the
                // old ones rather than being appended to them.
                _table.Clear();
                _table.ReadXml(file.GetReader());
            });
        }

        /// <summary>
        /// Устанавливает заголовки для таблицы
        /// </summary>
        /// <param name="columns">Колонки</param>
        public void SetColumns(SPTableColumn[] columns)
        {
            SPUIHelper.Invoke(() =>
            {
                // Rows are cleared first, because the data columns they fill are removed next. The
                // grid columns are then rebuilt from scratch, so any previous layout is lost.
                _table.Rows.Clear();
                _table.Columns.Clear();
                Columns.Clear();

                if (!columns.IsNullOrEmpty())
                {
                    columns.ForEach(c =>
                    {
                        // Each descriptor yields a data column keyed by Value and a text column
                        // headed by Name that binds to the same key. For example, Name "Time" with
                        // Value "time" shows the header Time over row["time"].
                        _table.Columns.Add(new DataColumn(c.Value, typeof(object)));
                        Columns.Add(new DataGridTextColumn()
                        {
                            Header = c.Name,
                            Binding = new Binding(c.Value)
                        });
                    });
                }

                //последний столбец для склейки
                _table.Columns.Add(new DataColumn("__tail__", typeof(object)));
                // The extra tail column has a matching data column named __tail__ but no binding.
                // Its star width takes all leftover space, so the real columns keep their sizes.
                // Its header and cell styles come from the LastHeader and LastCell resources of
                // the grid's Style, and are null when no Style is set.
                Columns.Add(new DataGridTextColumn()
                {
                    Header = "",
                    Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                    HeaderStyle = Style?.Resources["LastHeader"] as Style,
                    CellStyle = Style?.Resources["LastCell"] as Style
                });
            });
        }

        /// <summary>
        /// Очищает содержимое таблицы
        /// </summary>
        public void ClearItems()
        {
            SPUIHelper.Invoke(() =>
            {
                _table.Rows.Clear();
            });
        }

        /// <summary>
        /// Добавляет запись в таблицу
        /// </summary>
        /// <param name="row">Значения добавляемой строки</param>
        public void AddItem(LuaTableWrapper row)
        {
            SPUIHelper.Invoke(() =>
            {
                // A null row is ignored, so SetItems can pass its entries through without checking
                // them.
                if (row == null) { return; }

                var r = _table.NewRow();
                // Walks the table's columns, not the Lua table's keys, so extra keys are ignored.
                // For example, with columns time, msg and __tail__, a row whose time is 5 and
                // whose other lookups are null stores "5", "" and "".
                for (int i = 0; i < _table.Columns.Count; i++)
                {
                    var data = row[_table.Columns[i].ColumnName];
                    // Every value is stored as its ToString text, even though the columns are
                    // typed object.
                    r[_table.Columns[i]] = data == null ? string.Empty : data.ToString();
                }
                _table.Rows.Add(r);
                // AcceptChanges marks the new row Unchanged, so the table keeps no pending Added
                // state.
                r.AcceptChanges();
            });
        }

        /// <summary>
        /// Добавляет записи в таблицу
        /// </summary>
        /// <param name="rows">Значения добавляемых строк</param>
        public void SetItems(LuaTableWrapper rows)
        {
            SPUIHelper.Invoke(() =>
            {
                // Replaces rather than appends: the old rows are cleared even when rows is null.
                _table.Rows.Clear();
                if (rows != null)
                {
                    foreach (var row in rows.Values)
                    {
                        // Each value must be a LuaTableWrapper or the cast throws. AddItem's own
                        // Invoke runs nested inside this one.
                        AddItem((LuaTableWrapper)row);
                    }
                }
            });
        }
    }
}
