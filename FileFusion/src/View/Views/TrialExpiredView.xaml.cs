/*
 * User control that keeps a polygon's horizontal position tied to the width of the pbar element,
 * recomputing the polygon's left margin once on load and again whenever pbar is resized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FileFusion.View.Views {
    public partial class TrialExpiredView : UserControl {
        public TrialExpiredView() {
            InitializeComponent();

            this.Loaded += loaded;
            pbar.SizeChanged += pbarSizeChanged;
        }

        void pbarSizeChanged(object sender, SizeChangedEventArgs e) {
            updatePolygon();
        }

        void loaded(object sender, RoutedEventArgs e) {
            updatePolygon();
        }

        private void updatePolygon() {
            // Places the polygon a quarter of the way across pbar, shifted 22 left; for example, a
            // width of 200 gives a left margin of 28.
            float offset = (float)pbar.ActualWidth * .25f;
            polygon.Margin = new Thickness(offset - 22, 0, 0, 0);
        }
    }
}
