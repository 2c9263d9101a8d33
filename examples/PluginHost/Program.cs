using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using CronosII;
using Examples;
using TorteDex.ModelFramework;
using TorteDex.ModelFramework.Data;

namespace PluginHost
{
    /// <summary>
    /// Does the host program's part for the plug-in: a Model menu that the plug-ins fill, and a
    /// workspace that the models are dropped into. With a series given, each model dropped is
    /// fitted to it and its description shown.
    /// </summary>
    public class HostForm : Form, IShell
    {
        private readonly TimeSeries series;
        private readonly ListBox workspace = new ListBox { Dock = DockStyle.Left, Width = 160 };
        private readonly TextBox details = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, Font = new Font(FontFamily.GenericMonospace, 9) };

        public HostForm(TimeSeries series)
        {
            this.series = series;
            Text = "Plug-in host";
            ClientSize = new Size(640, 360);
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem modelMenu = new ToolStripMenuItem("Model");
            menu.Items.Add(modelMenu);
            Controls.Add(details);
            Controls.Add(workspace);
            Controls.Add(menu);
            MainMenuStrip = menu;
            LoadPlugins(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExamplePlugin.dll"), modelMenu.DropDown);
        }

        /// <summary>
        /// Hands the drop-down to each modelling plug-in in the assembly.
        /// </summary>
        private void LoadPlugins(string path, ToolStripDropDown dropDown)
        {
            foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes())
            {
                CronosPluginAttribute attribute = (CronosPluginAttribute)Attribute.GetCustomAttribute(type, typeof(CronosPluginAttribute));
                if (attribute != null && attribute.Type == CronosPluginType.Modelling && typeof(IPlugin).IsAssignableFrom(type))
                    ((IPlugin)Activator.CreateInstance(type)).Initialize(dropDown, this);
            }
        }

        public void DropIntoWorkspace(object item)
        {
            Model model = item as Model;
            workspace.Items.Add(model != null ? model.GetShortDescription() : item.ToString());
            UnivariateTimeSeriesModel tsModel = item as UnivariateTimeSeriesModel;
            if (series == null || tsModel == null) return;

            tsModel.Values = series;
            tsModel.FitByMLE();
            StringBuilder text = new StringBuilder(tsModel.Description);
            text.AppendFormat("Log-likelihood = {0:0.00}{1}", tsModel.GoodnessOfFit, Environment.NewLine);
            IRealTimePredictable predictable = item as IRealTimePredictable;
            if (predictable != null)
            {
                predictable.ResetRealTimePrediction();
                predictable.Register(series);
                DistributionSummary next = predictable.GetCurrentPredictor(series.TimeStamp(series.Count - 1).AddDays(1));
                text.AppendFormat("Next value: mean {0:0.0000}, std. dev. {1:0.0000}{2}", next.Mean, next.StdDev, Environment.NewLine);
            }
            details.Text = text.ToString().Replace(Environment.NewLine, "\r\n");
            Console.WriteLine(text);
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new HostForm(args.Length > 0 ? SampleCsv.Read(args[0]) : null));
        }
    }
}
