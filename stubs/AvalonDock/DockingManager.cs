// Stand-in for the AvalonDock docking library, written for SQL Studio from the members its WPF
// studio (007) uses. Plain WPF: panes are tab controls, each content is its own tab; panes keep
// the sizes the layout gives them and nothing floats or is dragged.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    /// <summary>The docking area: holds the root ResizingPanel.</summary>
    public class DockingManager : ContentControl
    {
    }

    /// <summary>
    /// Lays its children out in a row or a column. A child with an attached ResizeWidth (in a row)
    /// or ResizeHeight (in a column) gets that many pixels; the others share the rest.
    /// </summary>
    public class ResizingPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(ResizingPanel),
            new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ResizeWidthProperty = DependencyProperty.RegisterAttached(
            "ResizeWidth", typeof(double), typeof(ResizingPanel),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public static readonly DependencyProperty ResizeHeightProperty = DependencyProperty.RegisterAttached(
            "ResizeHeight", typeof(double), typeof(ResizingPanel),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public static double GetResizeWidth(DependencyObject element) { return (double)element.GetValue(ResizeWidthProperty); }
        public static void SetResizeWidth(DependencyObject element, double value) { element.SetValue(ResizeWidthProperty, value); }
        public static double GetResizeHeight(DependencyObject element) { return (double)element.GetValue(ResizeHeightProperty); }
        public static void SetResizeHeight(DependencyObject element, double value) { element.SetValue(ResizeHeightProperty, value); }

        private bool Horizontal { get { return Orientation == Orientation.Horizontal; } }

        /// <summary>Each child's length along the panel's orientation.</summary>
        private double[] Lengths(double total)
        {
            double[] lengths = new double[InternalChildren.Count];
            double fixedSum = 0;
            int flexible = 0;
            for (int i = 0; i < lengths.Length; i++)
            {
                UIElement child = InternalChildren[i];
                lengths[i] = Horizontal ? GetResizeWidth(child) : GetResizeHeight(child);
                if (double.IsNaN(lengths[i])) flexible++;
                else fixedSum += lengths[i];
            }
            double share = flexible == 0 ? 0 : Math.Max(0, total - fixedSum) / flexible;
            for (int i = 0; i < lengths.Length; i++)
                if (double.IsNaN(lengths[i])) lengths[i] = share;
            return lengths;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double total = Horizontal ? availableSize.Width : availableSize.Height;
            double cross = Horizontal ? availableSize.Height : availableSize.Width;
            double[] lengths = Lengths(double.IsInfinity(total) ? 0 : total);
            for (int i = 0; i < lengths.Length; i++)
                InternalChildren[i].Measure(Horizontal ? new Size(lengths[i], cross) : new Size(cross, lengths[i]));
            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double[] lengths = Lengths(Horizontal ? finalSize.Width : finalSize.Height);
            double offset = 0;
            for (int i = 0; i < lengths.Length; i++)
            {
                InternalChildren[i].Arrange(Horizontal
                    ? new Rect(offset, 0, lengths[i], finalSize.Height)
                    : new Rect(0, offset, finalSize.Width, lengths[i]));
                offset += lengths[i];
            }
            return finalSize;
        }
    }

    /// <summary>A pane of tool contents (tabs at the bottom).</summary>
    public class DockablePane : TabControl
    {
        public DockablePane()
        {
            TabStripPlacement = Dock.Bottom;
        }
    }

    /// <summary>The pane of document contents.</summary>
    public class DocumentPane : TabControl
    {
    }

    /// <summary>
    /// A content: one tab of a pane, headed by its Title. Closing raises Closing, which may
    /// cancel, takes the content out of its pane and then raises Closed.
    /// </summary>
    public abstract class ManagedContent : TabItem
    {
        private TextBlock m_title = new TextBlock();

        protected ManagedContent(bool closeButton)
        {
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(m_title);
            if (closeButton)
            {
                Button close = new Button { Content = "×", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0) };
                close.Click += delegate { Close(); };
                header.Children.Add(close);
            }
            Header = header;
        }

        public string Title
        {
            get { return m_title.Text; }
            set { m_title.Text = value; }
        }

        public event EventHandler<CancelEventArgs> Closing;

        public event EventHandler Closed;

        /// <summary>False when a Closing handler cancelled.</summary>
        public bool Close()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (Closing != null) Closing(this, e);
            if (e.Cancel) return false;

            ItemsControl pane = ItemsControl.ItemsControlFromItemContainer(this) ?? Parent as ItemsControl;
            if (pane != null) pane.Items.Remove(this);
            if (Closed != null) Closed(this, EventArgs.Empty);
            return true;
        }
    }

    public class DockableContent : ManagedContent
    {
        public DockableContent() : base(false) { }
    }

    /// <summary>A document: its tab has a close button.</summary>
    public class DocumentContent : ManagedContent
    {
        public DocumentContent() : base(true) { }
    }
}
