// Stand-in for Telerik.XamarinForms.DataGrid: RadDataGrid, its text column and style types.
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
    public enum GridLinesVisibility { None, Horizontal, Vertical, Both }
    public enum DataGridUserEditMode { None, Cell }
    public enum DataGridSelectionUnit { Row, Cell }

    public class DataGridBorderStyle : BindableObject
    {
        public Color BackgroundColor { get; set; } = Color.Default;
        public Color BorderColor { get; set; } = Color.Default;
        public Thickness BorderThickness { get; set; }
    }

    public class DataGridColumnHeaderStyle : BindableObject
    {
        public Color BackgroundColor { get; set; } = Color.Default;
        public Color BorderColor { get; set; } = Color.Default;
        public Thickness BorderThickness { get; set; }
        public Color TextColor { get; set; } = Color.Default;
        public double TextFontSize { get; set; }
        public FontAttributes TextFontAttributes { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public Color OptionsButtonTextColor { get; set; } = Color.Default;
    }

    public class DataGridTextCellStyle : BindableObject
    {
        public Color TextColor { get; set; } = Color.Default;
        public Color SelectedTextColor { get; set; } = Color.Default;
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    /// <summary>Column showing the item's property named PropertyName as text.</summary>
    public class DataGridTextColumn : BindableObject
    {
        public static readonly BindableProperty PropertyNameProperty = BindableProperty.Create(nameof(PropertyName), typeof(string), typeof(DataGridTextColumn), null);
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(DataGridTextColumn), null);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(DataGridTextColumn), true);

        public string PropertyName { get => (string)GetValue(PropertyNameProperty); set => SetValue(PropertyNameProperty, value); }
        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public DataGridColumnHeaderStyle HeaderStyle { get; set; }
        public DataGridTextCellStyle CellContentStyle { get; set; }
    }

    /// <summary>Headless grid: holds ItemsSource, Columns and SelectedItem (select a row by setting SelectedItem).</summary>
    public class RadDataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadDataGrid), null);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadDataGrid), null, BindingMode.TwoWay);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(double), typeof(RadDataGrid), -1d);
        /// <summary>
        /// Nothing in this stub reads AutoGenerateColumns, ItemsSource or Columns to build rows or
        /// cells, so this grid displays nothing. Telerik's RadDataGrid displays a row per item and
        /// can generate columns from the item properties.
        /// </summary>
        public static readonly BindableProperty AutoGenerateColumnsProperty = BindableProperty.Create(nameof(AutoGenerateColumns), typeof(bool), typeof(RadDataGrid), true);
        public static readonly BindableProperty GridLinesVisibilityProperty = BindableProperty.Create(nameof(GridLinesVisibility), typeof(GridLinesVisibility), typeof(RadDataGrid), GridLinesVisibility.Both);
        public static readonly BindableProperty UserEditModeProperty = BindableProperty.Create(nameof(UserEditMode), typeof(DataGridUserEditMode), typeof(RadDataGrid), DataGridUserEditMode.Cell);
        public static readonly BindableProperty SelectionUnitProperty = BindableProperty.Create(nameof(SelectionUnit), typeof(DataGridSelectionUnit), typeof(RadDataGrid), DataGridSelectionUnit.Row);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public double RowHeight { get => (double)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public bool AutoGenerateColumns { get => (bool)GetValue(AutoGenerateColumnsProperty); set => SetValue(AutoGenerateColumnsProperty, value); }
        public GridLinesVisibility GridLinesVisibility { get => (GridLinesVisibility)GetValue(GridLinesVisibilityProperty); set => SetValue(GridLinesVisibilityProperty, value); }
        public DataGridUserEditMode UserEditMode { get => (DataGridUserEditMode)GetValue(UserEditModeProperty); set => SetValue(UserEditModeProperty, value); }
        public DataGridSelectionUnit SelectionUnit { get => (DataGridSelectionUnit)GetValue(SelectionUnitProperty); set => SetValue(SelectionUnitProperty, value); }

        public ObservableCollection<DataGridTextColumn> Columns { get; } = new ObservableCollection<DataGridTextColumn>();
        public DataGridBorderStyle RowBackgroundStyle { get; set; }
        public DataGridBorderStyle AlternateRowBackgroundStyle { get; set; }
        public DataGridBorderStyle SelectionStyle { get; set; }
    }
}
