/*
 * Hosts SPDataGrid in a border mask. SPTableColumn gives a column's header Name and its data key
 * Value.
 */
namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Tables
{
    using Borders;
    using System.Windows;

    public class SPTableControl : SPBorderMaskControl<SPDataGrid>
    {
    }

    public class SPTableColumn
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
