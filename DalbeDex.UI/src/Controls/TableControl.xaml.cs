/*
 * Shows rows taken from Lua tables in a read-only DataGrid and exports them as semicolon-separated
 * text. Each column is added to a DataTable under a data name, with a display caption. The grid is
 * bound to the table's default view and generates its own columns, and the generating handler
 * replaces each header with the caption. Each added row looks up, for every column, the Lua table
 * entry under that data name.
 */
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using DalbeDex.Core.Luas;

namespace DalbeDex.UI.Controls
{
    public partial class TableControl : UserControl
    {
        private const string SEPARATOR = ";";
        private DataTable _table;

        public TableControl()
        {
            InitializeComponent();

            _table = new DataTable();
            dataGrid.CanUserAddRows = false;
            dataGrid.CanUserDeleteRows = false;
            dataGrid.AutoGenerateColumns = true;
            // Binding the default view lets rows added to the table show in the grid without
            // rebinding.
            dataGrid.ItemsSource = _table.DefaultView;
        }

        // 清空表格的内容
        public void ClearColumns()
        {
            _table.Rows.Clear();
            _table.Columns.Clear();
            dataGrid.Columns.Clear();
        }

        // 获取表格内容的csv格式字符串
        public string GetCsv()
        {
            StringBuilder csv = new StringBuilder();
            var headers = _table.Columns.Cast<DataColumn>().Select(column => column.ColumnName);
            // The header line uses data names, not captions; with no columns it is just an empty
            // line.
            csv.AppendLine(string.Join(SEPARATOR, headers));
            foreach (DataRow row in _table.Rows)
            {
                var fields = row.ItemArray.Select(field => field.ToString());
                csv.AppendLine(string.Join(SEPARATOR, fields));
            }

            return csv.ToString();
        }

        // 添加1列
        public void AddColumn(string displayName, string dataName)
        {
            _table.Columns.Add(
                new DataColumn(dataName, typeof(object)) {
                    Caption = displayName
                }
            );
        }

        // 设置列的标题名
        public void SetColumn(int index, string displayName)
        {
            _table.Columns[index].Caption = displayName;
            // Grid columns exist only after the grid generates them, so the count check skips
            // missing ones; the generating handler reads the caption set above.
            if (index < dataGrid.Columns.Count)
                dataGrid.Columns[index].Header = displayName;
        }

        // 清空内容
        public void ClearItems()
        {
            _table.Rows.Clear();
        }

        // 追加一行
        public void AddItem(LuaTableWrapper row)
        {
            if (row == null) return;

            var luaTable = row;
            DataRow newRow = _table.NewRow();
            for (int i = 0; i < _table.Columns.Count; i++)
            {
                object column = luaTable[_table.Columns[i].ColumnName];
                // A null entry is stored as an empty string; any other value is stored as its
                // ToString text.
                newRow[_table.Columns[i]] = column == null ? string.Empty : column.ToString();
            }

            _table.Rows.Add(newRow);
            // Marks the new row as unchanged so the table holds no pending additions.
            newRow.AcceptChanges();
        }

        // 当DataGrid生成列时，用到DataTable.Columns.Caption，而不是列名
        private void dataGrid_AutoGeneratingColumn(object sender, System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e)
        {
            System.ComponentModel.PropertyDescriptor descriptor = e.PropertyDescriptor as System.ComponentModel.PropertyDescriptor;
            // The descriptor's name equals the DataTable column name, so it finds the column whose
            // caption becomes the header.
            e.Column.Header = _table.Columns[descriptor.Name].Caption;
            e.Column.IsReadOnly = true;
        }
    }
}
