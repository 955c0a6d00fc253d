// Stand-in for Telerik's RadChart (Telerik.Windows.Controls.Charting): the chart control and the
// members 025's MainWindow sets; it keeps what it is given and draws nothing.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls.Charting;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Charting")]

namespace Telerik.Windows.Controls
{
    public class RadChart : Control
    {
        public SeriesMappingCollection SeriesMappings { get; } = new SeriesMappingCollection();
        public IEnumerable ItemsSource { get; set; }
        public ChartDefaultView DefaultView { get; } = new ChartDefaultView();
    }
}

namespace Telerik.Windows.Controls.Charting
{
    public class SeriesMappingCollection : List<SeriesMapping> { }

    public class ItemMappingCollection : List<ItemMapping> { }

    public class SeriesMapping
    {
        public SeriesDefinition SeriesDefinition { get; set; }
        public ItemMappingCollection ItemMappings { get; } = new ItemMappingCollection();
    }

    public abstract class SeriesDefinition
    {
        public bool ShowItemLabels { get; set; }
        public bool ShowItemToolTips { get; set; }
        public string ItemToolTipFormat { get; set; }
    }

    public class LineSeriesDefinition : SeriesDefinition { }

    public enum DataPointMember { XValue, YValue }

    public class ItemMapping
    {
        public DataPointMember DataPointMember { get; set; }
        public string FieldName { get; set; }
    }

    public class ChartDefaultView
    {
        public ChartLegend ChartLegend { get; } = new ChartLegend();
        public ChartArea ChartArea { get; } = new ChartArea();
    }

    public class ChartLegend
    {
        public Visibility Visibility { get; set; }
    }

    public class ChartArea
    {
        public AxisX AxisX { get; } = new AxisX();
    }

    public class AxisX
    {
        public string DefaultLabelFormat { get; set; }
        public bool IsDateTime { get; set; }
        public double LabelRotationAngle { get; set; }
        public bool AutoRange { get; set; }
    }
}
