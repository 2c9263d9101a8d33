/*
 * Defines an abstract chart control whose subclasses report a series count, return a SeriesInfo
 * per series and draw the plot onto a supplied Graphics at given title and label font sizes.
 * SeriesInfo collects each axis's data range point by point, then turns that range into a unit
 * step and unit-aligned axis edges. The control itself only sets font-based scaling and disposes
 * the component container it owns.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ExtraControlLibrary
{
    public abstract class BasePlot : PartitionedBlankGraph
    {
        #region Series info

        protected class SeriesInfo
        {
            public AxisInfo xinfo;
            public AxisInfo yinfo;

            /// <summary>
            /// AxisInfo is a struct held in fields, so calls such as xinfo.Register update the
            /// stored value in place.
            /// </summary>
            public struct AxisInfo
            {
                public double Units;

                public double Min;
                public double Max;

                public double EdgeMin;
                public double EdgeMax;

                public double LabelMin;
                public double LabelMax;

                public void Register(double value)
                {
                    if (value > Max) Max = value;
                    if (value < Min) Min = value;
                }

                public void ComputeRecommendedUnits()
                {
                    Units = GetNiceUnitForRange(Min, Max, 1, false);

                    // Edges round outward to whole units: with Min 3, Max 47 and Units 10, EdgeMin
                    // is 0 and EdgeMax is 50.
                    EdgeMin = Math.Floor(Min / Units) * Units;
                    EdgeMax = Math.Ceiling(Max / Units) * Units;

                    LabelMin = EdgeMin;
                    LabelMax = EdgeMax;
                }
            }
            

            /// <summary>
            /// The extreme starting values make the first Register set both Min and Max; if no
            /// points are registered, Min stays above Max.
            /// </summary>
            public SeriesInfo()
            {
                xinfo.Min = double.MaxValue;
                xinfo.Max = double.MinValue;

                yinfo.Min = double.MaxValue;
                yinfo.Max = double.MinValue;
            }

            public void Register(double xvalue, double yvalue) 
            {
                xinfo.Register(xvalue);
                yinfo.Register(yvalue);
            }

            /// <summary>
            /// Call this after every point is registered, because the units depend on the final
            /// range.
            /// </summary>
            public void ComputeUnits() 
            {
                xinfo.ComputeRecommendedUnits();
                yinfo.ComputeRecommendedUnits();
            }

        }

        #endregion

        #region Abstract

        protected abstract int NumSeries();

        protected abstract SeriesInfo GetSeriesInfo(int idx);

        public abstract void RenderToGraphics(Graphics g, int titleFontSize, int labelFontSize);

        #endregion;

        private IContainer components = null;

        protected BasePlot()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) 
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.AutoScaleMode = AutoScaleMode.Font;
        }
        #endregion
    }
}
