/*
 * Tests the plug-in entry point and the models it offers. ExtraModels fills a drop-down menu, and
 * clicking an item hands a new model to the shell, which a recording shell captures. The ACF item
 * shows an order dialog, which the tests answer from an Application.Idle handler queued before the
 * click. Further tests fit, simulate and validate AdaptiveARModel and ACFModel on seeded data and
 * hand-worked residuals. Parallel runs are off for the whole assembly, keeping one test's forms
 * and idle handlers from meeting another's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CronosII;
using ExamplePlugin;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using TorteDex.ModelFramework.Data;
using TorteDex.ModelFramework.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorteDex.Tests
{
    public class PluginTests
    {
        class RecordingShell : IShell
        {
            /// <summary>
            /// Records each dropped item in order, so tests can index the drops by click order.
            /// </summary>
            public readonly List<object> Dropped = new List<object>();
            public void DropIntoWorkspace(object item) { Dropped.Add(item); }
        }

        class OpenAdaptiveModel : AdaptiveARModel
        {
            public Vector Complete(Vector p) { return ComputeConsequentialParameters(p); }
            public bool IsValid(Vector p) { return CheckParameterValidity(p); }
        }

        class OpenACFModel : ACFModel
        {
            public OpenACFModel(int order) : base(order) { }
            public bool IsValid(Vector p) { return CheckParameterValidity(p); }
        }

        static ToolStripDropDown InitializedMenu(RecordingShell shell)
        {
            ToolStripDropDown dropDown = new ToolStripDropDownMenu();
            new ExtraModels().Initialize(dropDown, shell);
            return dropDown;
        }

        /// <summary>
        /// Clicks the first sub-item of the given top-level item, which must be a
        /// ToolStripMenuItem.
        /// </summary>
        static void Click(ToolStripDropDown menu, int item)
        {
            ((ToolStripMenuItem)menu.Items[item]).DropDownItems[0].PerformClick();
        }

        /// <summary>Answers the order dialog once it is shown.</summary>
        static void AnswerOrderDialog(bool ok, int order)
        {
            // The handler is declared first so the lambda can remove itself. It ignores idle
            // events until the dialog exists and is visible, then answers that one dialog and
            // stops. It sets the single NumericUpDown and presses the accept or cancel button,
            // which must be Buttons.
            EventHandler handler = null;
            handler = (sender, e) =>
            {
                OrderSelectForm form = Application.OpenForms.OfType<OrderSelectForm>().FirstOrDefault();
                if (form == null || !form.Visible) return;
                Application.Idle -= handler;
                form.Controls.OfType<NumericUpDown>().Single().Value = order;
                ((Button)(ok ? form.AcceptButton : form.CancelButton)).PerformClick();
            };
            Application.Idle += handler;
        }

        static TimeSeries Series(params double[] values)
        {
            TimeSeries series = new TimeSeries();
            for (int t = 0; t < values.Length; t++) series.Add(new DateTime(2020, 1, 1).AddDays(t), values[t]);
            return series;
        }

        [Fact]
        public void InitializeFillsTheModelMenu()
        {
            ToolStripDropDown menu = InitializedMenu(new RecordingShell());

            // Expects three top-level items with one sub-item each; the Switching item has a
            // 16-pixel image and the Adaptive item none.
            Assert.Equal(new[] { "Adaptive", "Switching", "Experimental" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Equal(new[] { "AR(1)", "AR(1)", "ACF Model" },
                menu.Items.Cast<ToolStripMenuItem>().Select(i => i.DropDownItems.Cast<ToolStripItem>().Single().Text));
            Assert.Equal(16, menu.Items[1].Image.Width);
            Assert.Null(menu.Items[0].Image);
        }

        [Fact]
        public void MenuItemsDropTheirModels()
        {
            RecordingShell shell = new RecordingShell();
            ToolStripDropDown menu = InitializedMenu(shell);
            Click(menu, 0);
            Click(menu, 1);

            Assert.IsType<AdaptiveARModel>(shell.Dropped[0]);
            Assert.IsType<SwitchingARMAModel>(shell.Dropped[1]);
        }

        [Fact]
        public void AcfItemAsksForTheOrder()
        {
            RecordingShell shell = new RecordingShell();
            ToolStripDropDown menu = InitializedMenu(shell);

            // The answer is queued before the click, and the click returns only once the dialog
            // has closed, as the next assertion relies on. Cancelling drops nothing.
            AnswerOrderDialog(false, 2);
            Click(menu, 2);
            Assert.Empty(shell.Dropped);

            AnswerOrderDialog(true, 3);
            Click(menu, 2);
            // Order 3 gives five parameters, the last named Rho(3).
            ACFModel model = Assert.IsType<ACFModel>(shell.Dropped.Single());
            Assert.Equal(5, model.Parameters.Length);
            Assert.Equal("Rho(3)", model.GetParameterName(4));
        }

        [Fact]
        public void AdaptiveModelFitsWhatItSimulated()
        {
            List<DateTime> dates = Enumerable.Range(0, 300).Select(t => new DateTime(2019, 1, 1).AddDays(t)).ToList();
            AdaptiveARModel generator = new AdaptiveARModel();
            generator.Parameters = new Vector(new double[] { 50.0, 1.0, 10.0, 0.5 });
            // Seed 42 must yield a series with the given dates and the title Simul., and a single
            // date yields null.
            TimeSeries simulated = (TimeSeries)generator.SimulateData(dates, 42);
            Assert.Equal("Simul.", simulated.Title);
            Assert.Equal(dates, Enumerable.Range(0, simulated.Count).Select(simulated.TimeStamp));
            Assert.Null(generator.SimulateData(new[] { dates[0] }, 42));

            OpenAdaptiveModel model = new OpenAdaptiveModel { Values = simulated };
            // The completed start point is kept so the fit can be shown to do no worse than it.
            Vector start = model.Complete(new Vector(new double[] { 0.0, 1.0, 30.0, 0.0 }));
            model.FitByMLE();
            Vector fitted = model.Parameters;

            // Index 0 must equal the sample mean, and index 1 must equal what Complete derives
            // from fitted indexes 2 and 3.
            Assert.Equal(simulated.SampleMean(), fitted[0], 10);
            Assert.InRange(fitted[1], 0.85, 1.15);
            Assert.Equal(model.Complete(new Vector(new double[] { 0.0, 1.0, fitted[2], fitted[3] }))[1], fitted[1], 10);
            // GoodnessOfFit must be at least the start's log-likelihood and equal the fitted one.
            Assert.True(model.GoodnessOfFit >= model.LogLikelihood(start, 0));
            Assert.Equal(model.LogLikelihood(fitted, 0), model.GoodnessOfFit, 8);
            // The candidate is judged, not the fitted parameters.
            Assert.False(model.IsValid(new Vector(new double[] { 50.0, -1.0, 10.0, 0.5 })));
            Assert.False(model.IsValid(new Vector(new double[] { 50.0, 1.0, -10.0, 0.5 })));
        }

        [Fact]
        public void AdaptivePredictorSeenThroughResiduals()
        {
            AdaptiveARModel model = new AdaptiveARModel { Values = Series(1, 3, 0, 2, 5, 4) };
            model.Parameters = new Vector(new double[] { 1.0, 2.0, 2.5, 0.2 });
            // The residuals come from the hand-set parameters, since no fit runs here.
            model.ComputeResidualsAndOutputs();

            // Up to t = 3 the forecast is Mu: (3 - 1) / 2.
            Assert.Equal(1.0, model.Residuals[1], 12);
            // At t = 5 three lags, the third weighted 0.5, give phi 0.4 * 2 / 4 + 0.6 * 0.2 = 0.32
            // and the forecast 1 + 4 * 0.32 = 2.28: (4 - 2.28) / 2.
            Assert.Equal(0.86, model.Residuals[5], 12);
        }

        [Fact]
        public void AcfModelFitsAnMA1Series()
        {
            Random random = new Random(5);
            double previous = Normal.Sample(random, 0, 1);
            double[] values = new double[600];
            // Builds an MA(1) series about 3 with coefficient 0.6, whose lag-1 autocorrelation is
            // 0.6 / (1 + 0.6²) = 0.6 / 1.36 ≈ 0.441.
            for (int t = 0; t < values.Length; t++)
            {
                double z = Normal.Sample(random, 0, 1);
                values[t] = 3.0 + z + 0.6 * previous;
                previous = z;
            }
            ACFModel model = new ACFModel(1) { Values = Series(values) };
            model.FitByMLE();

            double rho = model.Parameters[2];
            // The fitted Rho at index 2 must land within 0.08 of that.
            Assert.InRange(rho, 0.6 / 1.36 - 0.08, 0.6 / 1.36 + 0.08);
            Assert.Equal(values.Length, model.Residuals.Count);
            Assert.Equal(model.LogLikelihood(model.Parameters, 0), model.GoodnessOfFit, 8);
            // Normalised, the ACF up to lag 3 is 1, Rho, then zeros beyond order 1. Unnormalised,
            // lag 1 is sigma² × Rho.
            Vector acf = model.ComputeACF(3, true);
            Assert.Equal(new[] { 1.0, rho, 0.0, 0.0 }, new[] { acf[0], acf[1], acf[2], acf[3] });
            double sigma = model.Parameters[1];
            Assert.Equal(sigma * sigma * rho, model.ComputeACF(1, false)[1], 12);
        }

        [Fact]
        public void AcfModelSimulatesItsCorrelations()
        {
            List<DateTime> dates = Enumerable.Range(0, 4000).Select(t => new DateTime(2000, 1, 1).AddDays(t)).ToList();
            ACFModel model = new ACFModel(1);
            model.Parameters = new Vector(new double[] { 2.0, 1.5, 0.4 });
            // A plain string in place of the dates gives null.
            TimeSeries simulated = (TimeSeries)model.SimulateData(dates, 9);
            Assert.Null(model.SimulateData("no dates", 9));

            double mean = simulated.SampleMean(), lag1 = 0.0;
            // Divided by the 3999 pairs and the variance, this sum estimates Rho, which must lie
            // within 0.05 of 0.4. The mean and deviation must lie within 0.1 of 2 and 1.5.
            for (int t = 1; t < simulated.Count; t++) lag1 += (simulated[t] - mean) * (simulated[t - 1] - mean);
            Assert.InRange(mean, 1.9, 2.1);
            Assert.InRange(Math.Sqrt(simulated.SampleVariance()), 1.4, 1.6);
            Assert.InRange(lag1 / (simulated.Count - 1) / simulated.SampleVariance(), 0.35, 0.45);
        }

        [Fact]
        public void AcfModelRefusesCorrelationsThatFormNoAcf()
        {
            OpenACFModel model = new OpenACFModel(1) { Values = Series(Enumerable.Range(0, 50).Select(t => (double)(t % 7)).ToArray()) };

            // 0.45 passes, and a sigma of 0 and a Rho of −1 fail.
            Assert.True(model.IsValid(new Vector(new double[] { 0.0, 1.0, 0.45 })));
            // An MA(1)-type ACF needs |Rho(1)| <= 1/2: the recursion's variances turn negative.
            Assert.False(model.IsValid(new Vector(new double[] { 0.0, 1.0, 0.6 })));
            Assert.False(model.IsValid(new Vector(new double[] { 0.0, 0.0, 0.1 })));
            Assert.False(model.IsValid(new Vector(new double[] { 0.0, 1.0, -1.0 })));
        }
    }
}
