// Stand-in for DLToolkit.Forms.Controls.FlowListView: a ListView that lays FlowItemsSource out in rows of
// FlowColumnCount cells. Each row is a Grid of views made from FlowColumnTemplate, each bound to its item;
// tapping a cell sets FlowLastTappedItem and runs FlowItemTappedCommand with the item. The rows are rebuilt
// when the source, its contents, the column count or the template change.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>
    /// Unlike the library's FlowListView, this stub has no FlowItemTapped event, so code listening
    /// for tapped cells gets nothing from it; only FlowLastTappedItem and FlowItemTappedCommand see
    /// a tap.
    /// </summary>
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1,
                propertyChanged: (b, o, n) => ((FlowListView)b).LayOutRows());

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null,
                propertyChanged: (b, o, n) => ((FlowListView)b).LayOutRows());

        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView), null,
                propertyChanged: (b, o, n) => ((FlowListView)b).OnFlowItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty FlowItemTappedCommandProperty =
            BindableProperty.Create(nameof(FlowItemTappedCommand), typeof(ICommand), typeof(FlowListView), null);

        public static readonly BindableProperty FlowLastTappedItemProperty =
            BindableProperty.Create(nameof(FlowLastTappedItem), typeof(object), typeof(FlowListView), null, BindingMode.TwoWay);

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() => new FlowRowCell(this));
        }

        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        public IEnumerable FlowItemsSource
        {
            get => (IEnumerable)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public ICommand FlowItemTappedCommand
        {
            get => (ICommand)GetValue(FlowItemTappedCommandProperty);
            set => SetValue(FlowItemTappedCommandProperty, value);
        }

        public object FlowLastTappedItem
        {
            get => GetValue(FlowLastTappedItemProperty);
            set => SetValue(FlowLastTappedItemProperty, value);
        }

        void OnFlowItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnFlowItemsCollectionChanged;
            if (newSource is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnFlowItemsCollectionChanged;
            LayOutRows();
        }

        void OnFlowItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LayOutRows();
        }

        void LayOutRows()
        {
            var rows = new List<List<object>>();
            if (FlowItemsSource != null)
            {
                int columns = FlowColumnCount < 1 ? 1 : FlowColumnCount;
                List<object> row = null;
                foreach (var item in FlowItemsSource)
                {
                    if (row == null || row.Count == columns)
                    {
                        row = new List<object>(columns);
                        rows.Add(row);
                    }
                    row.Add(item);
                }
            }
            ItemsSource = rows;
        }

        View CreateColumnView(object item)
        {
            var template = FlowColumnTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            var content = template?.CreateContent();
            var view = content is ViewCell cell ? cell.View : content as View;
            if (view == null)
                return null;
            view.BindingContext = item;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => OnColumnTapped(item);
            view.GestureRecognizers.Add(tap);
            return view;
        }

        void OnColumnTapped(object item)
        {
            FlowLastTappedItem = item;
            var command = FlowItemTappedCommand;
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }

        class FlowRowCell : ViewCell
        {
            readonly FlowListView flowListView;

            public FlowRowCell(FlowListView flowListView)
            {
                this.flowListView = flowListView;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                int columns = flowListView.FlowColumnCount < 1 ? 1 : flowListView.FlowColumnCount;
                for (int i = 0; i < columns; i++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                if (BindingContext is List<object> row)
                {
                    for (int i = 0; i < row.Count; i++)
                    {
                        var view = flowListView.CreateColumnView(row[i]);
                        if (view == null)
                            continue;
                        Grid.SetColumn(view, i);
                        grid.Children.Add(view);
                    }
                }
                View = grid;
            }
        }
    }
}
