/*
 * Canvas that reports a fixed measure, whatever its children want: the width comes from the grid
 * two levels up and the height is zero.
 */
using System.Windows.Controls;
using System.Windows;

namespace DalnoVel.UIControls
{
    class CustomCanvas : Canvas
    {
        protected override Size MeasureOverride(Size constraint)
        {
            double width = 0;
            double height = 0;

            base.MeasureOverride(constraint);

            // 保证CurveChart1::CustomCanvas::CustomChart的尺寸随着CurveChart1一并发生自动变化
            if (this.Parent != null)
            {
                // Assumes the parent and grandparent are both Grid; otherwise as gives null and
                // the next access throws.
                Grid parentGrid = this.Parent as Grid;
                Grid grandparentGrid = parentGrid.Parent as Grid;
                width = grandparentGrid.ActualWidth;
                this.InvalidateVisual();
            }

            // 使得CurveChart1::CustomCanvas::CustomChart的尺寸自动固定在父容器内
            return new Size(width, height);
        }
    }
}
