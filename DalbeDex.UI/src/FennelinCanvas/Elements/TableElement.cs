/*
 * Fills a TableControl from Lua settings: a "header" table rebuilds the columns, an "items" table
 * replaces the rows, and style keys set colors, font size and padding. The last header table is
 * kept in _tableHeader so Resources_Changed can relabel the columns when resources change, and
 * UpdateColumns swaps that table and relabels at once. A column label comes from a plain
 * "displayName" string or, when displayName is a table, from its "path" resolved through the
 * platform's resources.
 */
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;
using System;
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class TableElement : UIElement<TableControl>
    {
        /// <summary>
        /// Header table used for relabelling. It is null until an update supplies "header", and
        /// while it is null both Resources_Changed and UpdateColumns do nothing.
        /// </summary>
        private LuaTableWrapper _tableHeader;

        public TableElement(UIElement parent, UIModule module, TableControl element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {
            Module.Platform.Resources.Changed += Resources_Changed;
        }

        private void Resources_Changed(object sender, EventArgs e)
        {
            if (_tableHeader == null)
            {
                return;
            }

            // Dispatcher.Invoke runs the relabel on the table's thread and blocks the caller until
            // it is done.
            Element.Dispatcher.Invoke(() =>
            {
                // i advances for every header key, whether its entry is a table or not, and is
                // passed to SetColumn as the column position.
                int i = -1;
                foreach (var key in _tableHeader.Keys)
                {
                    i++;
                    var column = _tableHeader[key] as LuaTableWrapper;
                    if (column != null)
                    {
                        // A displayName table without "path" leaves this empty string, which is
                        // still passed to SetColumn; a missing plain displayName gives null, and
                        // that column is skipped.
                        var displayName = string.Empty;
                        var tableValue = LuaWrapperHelper.GetTable(column, "displayName");
                        if (tableValue != null)
                        {
                            var pathResource = LuaWrapperHelper.GetString(tableValue, "path");
                            if (pathResource != null)
                            {
                                displayName = Module.Platform.Resources.GetString(pathResource);
                            }
                        }
                        else
                        {
                            displayName = LuaWrapperHelper.GetString(column, "displayName");
                        }

                        if (displayName != null)
                        {
                            Element.SetColumn(i, displayName);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Only relabels existing columns from new header data and never adds or removes columns.
        /// It does nothing before UpdateInternal has stored a header, or when settings is null.
        /// </summary>
        public void UpdateColumns(LuaTableWrapper settings)
        {
            if (_tableHeader == null || settings == null)
            {
                return;
            }

            _tableHeader = settings;
            // Called directly with null arguments, which the handler never reads.
            Resources_Changed(null, null);
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            // style
            var backgroundColor = LuaWrapperHelper.GetString(settings, "backgroundColor");
            if (backgroundColor != null)
            {
                var backgroundColorC = (Color)ColorConverter.ConvertFromString(backgroundColor);
                Element.Background = new SolidColorBrush(backgroundColorC);
            }

            var foregroundColor = LuaWrapperHelper.GetString(settings, "foregroundColor");
            if (foregroundColor != null)
            {
                var foregroundColorC = (Color)ColorConverter.ConvertFromString(foregroundColor);
                Element.Foreground = new SolidColorBrush(foregroundColorC);
            }

            var fontSize = LuaWrapperHelper.GetDouble(settings, "fontSize");
            if (fontSize != null)
            {
                Element.FontSize = fontSize.Value;
            }
            var padding = LuaWrapperHelper.GetDouble(settings, "padding");
            if (padding != null)
            {
                Element.Padding = new Thickness(padding.Value);
            }

            // columns
            var table = LuaWrapperHelper.GetTable(settings, "header");
            // Columns are rebuilt only when "header" is present; otherwise the existing columns
            // stay as they are.
            if (table != null)
            {
                _tableHeader = table;
                Element.ClearColumns();
                foreach (var key in table.Keys)
                {
                    var column = table[key] as LuaTableWrapper;
                    if (column != null)
                    {
                        var displayName = string.Empty;
                        var tableValue = LuaWrapperHelper.GetTable(column, "displayName");
                        if (tableValue != null)
                        {
                            var pathResource = LuaWrapperHelper.GetString(tableValue, "path");
                            if (pathResource != null)
                            {
                                displayName = Module.Platform.Resources.GetString(pathResource);
                            }
                        }
                        else
                        {
                            displayName = LuaWrapperHelper.GetString(column, "displayName");
                        }

                        var dataName = LuaWrapperHelper.GetString(column, "dataName");
                        // A column is added only when both the label and dataName are non-empty;
                        // for example, a column with displayName "Name" but no dataName is
                        // dropped.
                        if (!string.IsNullOrEmpty(displayName) && !string.IsNullOrEmpty(dataName))
                        {
                            Element.AddColumn(displayName, dataName);
                        }
                    }
                }
            }
            var items = LuaWrapperHelper.GetTable(settings, "items");
            if (items != null)
            {
                // Rows are replaced only when "items" is present. Entries that are not tables are
                // skipped, and each row table is passed to AddItem as is.
                Element.ClearItems();
                foreach (var key in items.Keys)
                {
                    var item = items[key] as LuaTableWrapper;
                    if (item != null)
                    {
                        Element.AddItem(item);
                    }
                }
            }
        }

        protected override string GetTextInternal()
        {
            // The table has no text form, so scripts always get an empty string.
            return string.Empty;
        }
    }
}
